/*
 * Keeps one vision hotspot's state in the owning asset's properties: two switches, activation
 * timings, a sequence for the timeout and a timeout meter. The meter is the property
 * "TimeoutElapsed". AddTimeout fills it, RemoveTimeout drains it, and GetTimeoutIntensity reads it
 * as a fraction of "Timeout". Reset empties the meter and turns off both switches.
 */
using System;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class VisionHotspotComponent : AssetComponent, IVisionHotspotComponent
    {
        // Enabled while the player is close enough to take the hotspot; HotspotEnabled while it is taken.
        public bool Enabled
        {
            get { return GetBool("Enabled"); }
        }

        public bool HotspotEnabled
        {
            get { return GetBool("HotspotEnabled"); }
            set { SetBool("HotspotEnabled", value); }
        }

        public bool IsActivatable
        {
            // Unlike the other switches this defaults to true, so a hotspot without the property
            // can be activated.
            get { return GetBool("IsActivatable", true); }
        }

        public float ActivationTime
        {
            get { return GetFloat("ActivationTime"); }
        }

        public float ActivationDuration
        {
            get { return GetFloat("ActivationDuration"); }
        }

        public float SlowdownDuration
        {
            get { return GetFloat("SlowdownDuration"); }
        }

        public AssetRef<ISequenceComponent> TimeoutSequence
        {
            get { return GetRef<ISequenceComponent>("TimeoutSequence"); }
        }

        public void Enable()
        {
            SetBool("Enabled", true);
        }

        public void Disable()
        {
            SetBool("Enabled", false);
        }

        public void Reset()
        {
            SetBool("Enabled", false);
            SetBool("HotspotEnabled", false);
            SetFloat("TimeoutElapsed", 0f);
        }

        // The timeout grows while the player lingers and shrinks again; at the property "Timeout" seconds it is full.
        public void AddTimeout(float seconds)
        {
            // Clamped at the top: with Timeout 2 and 1.5 elapsed, adding 1 stores 2, not 2.5. An
            // absent Timeout counts as 1.
            SetFloat("TimeoutElapsed", Math.Min(GetFloat("TimeoutElapsed") + seconds, GetFloat("Timeout", 1f)));
        }

        public void RemoveTimeout(float seconds)
        {
            // Clamped at 0, so removing more than has built up leaves an empty meter rather than a
            // negative one.
            SetFloat("TimeoutElapsed", Math.Max(GetFloat("TimeoutElapsed") - seconds, 0f));
        }

        public float GetTimeoutIntensity()
        {
            var timeout = GetFloat("Timeout", 1f);
            // A Timeout of 0 or less reads as intensity 1 and is never divided by; otherwise 0.5
            // elapsed of 2 seconds gives 0.25.
            return timeout <= 0f ? 1f : GetFloat("TimeoutElapsed") / timeout;
        }
    }
}
