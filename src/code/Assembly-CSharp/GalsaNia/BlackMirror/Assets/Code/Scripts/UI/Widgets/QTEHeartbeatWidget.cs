using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets {
    /// <summary>
    /// This class handles the display of a QTE in form of an animated heartbeat. The heart rate changes depending
    /// on the progress and the latest player actions.
    /// </summary>
    public class QTEHeartbeatWidget : QTECircleWidget {

        /// <summary>
        /// The beats per minute the heart has at a progress of 0.
        /// </summary>
        public float HighPulse = 140;

        /// <summary>
        /// The beats per minute the heart has at a progress of 1.
        /// </summary>
        public float LowPulse = 70;

        /// <summary>
        /// Update the speed of the heartbeat.
        /// </summary>
        protected override void LateUpdate()
		{
			base.LateUpdate();
			GetComponent<Animator>().speed = Mathf.Lerp(HighPulse, LowPulse, _progress) / 120;
            GetComponent<AudioSource>().volume = 1.0f - _progress;
		}

    }
}
