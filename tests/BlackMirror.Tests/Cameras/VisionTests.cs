/*
 * Checks the vision sequence end to end. Package writes a logic package whose seq_vision starts
 * vis_study, with one hotspot at the desk whose timeout comes from the test. Study starts the
 * game, loads that package and builds the camera, ghost, desk and player, and StartVision plays
 * seq_vision and returns the running vision system. Study must come first, because StartVision
 * looks up services and the sequence asset, which exist only after the game has started and the
 * package is loaded. Each test then advances frames and reads the ghost's animator speed, the
 * camera's vignette, the pad's rumble and the game's interaction block.
 */
using System;
using System.Globalization;
using GalsaNia.Animations;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Effects;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Vision;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using Rewired;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    /// <summary>
    /// Fields hold the objects that Study and the rumble test create, so the assertions and Dispose
    /// can reach them after the frames have run.
    /// </summary>
    public class VisionTests : IDisposable
    {
        /// <summary>
        /// Set only by the rumble test; the other test leaves it null.
        /// </summary>
        private Joystick _pad;
        private Animator _ghost;
        private VisionBeaconSampler _beacon;
        /// <summary>
        /// Added to the study director's camera override, so the vignette set by the vision can be
        /// read there.
        /// </summary>
        private TweakablePostProcessingBehaviour _postProcessing;

        public void Dispose()
        {
            if (_pad != null)
            {
                // Removing the pad leaves ReInput's controller list as it was before the test.
                ReInput.controllers.RemoveJoystick(_pad);
            }
            // Runs whether or not a pad was added.
            PlayerLoop.Reset();
        }

        // The ghost walks through the study for 20 seconds; at 10 seconds, for 8 seconds, it can be caught at the desk.
        private static string Package(float timeout)
        {
            // The only placeholder, {0}, is filled with the timeout under the invariant culture,
            // so 100f is written as 100 and a fractional timeout keeps a dot on any machine
            // locale. The nested actions are escaped with &lt; and &gt;, so each sequence's
            // Actions property holds its action list as text.
            return string.Format(CultureInfo.InvariantCulture, @"<package name=""test"">
  <asset id=""chr_david""><component type=""ContextReciever""/></asset>
  <asset id=""chr_ghost""><component type=""ContextReciever""/></asset>
  <asset id=""vis_study""><component type=""VisionComponent""/><property name=""Hotspots"">vhs_desk</property>
    <property name=""VisionActors"">chr_ghost</property><property name=""AnimationName"">ghost_walk</property></asset>
  <asset id=""vhs_desk""><component type=""VisionHotspotComponent""/><property name=""ActivationTime"">10</property>
    <property name=""ActivationDuration"">8</property><property name=""SlowdownDuration"">8</property>
    <property name=""Timeout"">{0}</property><property name=""TimeoutSequence"">seq_caught</property></asset>
  <asset id=""seq_vision""><component type=""SequenceComponent""/>
    <property name=""Actions"">&lt;actions&gt;&lt;action type=""Vision"" Vision=""vis_study"" Mode=""Start""/&gt;&lt;/actions&gt;</property></asset>
  <asset id=""seq_caught""><component type=""SequenceComponent""/>
    <property name=""Actions"">&lt;actions&gt;&lt;action type=""Fade"" FadeOut=""true"" FadeTime=""0.5""/&gt;&lt;/actions&gt;</property></asset>
</package>", timeout);
        }

        /// <summary>
        /// The ghost starts at x = -3 with the 20-second ghost_walk clip, played from normalized
        /// time 0.5. That is its 10-second mark, which matches the hotspot's ActivationTime; the
        /// tests read this animator's speed.
        /// </summary>
        private static Animator Ghost()
        {
            var ghost = TestLogic.SceneObject("chr_ghost", new Vector3(-3f, 0f, 0f));
            var animator = ghost.gameObject.AddComponent<Animator>();
            ghost.gameObject.AddComponent<CharacterAnimatorController>();
            ghost.gameObject.AddComponent<AutoAnimationController>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController("ghost", new[] { new AnimationClip("ghost_walk", 20f) }, null);
            animator.Play("ghost_walk", 0, 0.5f);
            return animator;
        }

        /// <summary>
        /// The hotspot sits at x = 3 with a range of 0.5 to 2. Its beacon is a child object
        /// carrying the sampler, a particle system and a separate impulse particle system parented
        /// under it. The sampler is returned so tests can ask whether it is active.
        /// </summary>
        private static VisionBeaconSampler Desk()
        {
            var desk = TestLogic.SceneObject("vhs_desk", new Vector3(3f, 0f, 0f));
            var hotspot = desk.gameObject.AddComponent<VisionHotspotBehaviour>();
            hotspot.MinRange = 0.5f;
            hotspot.MaxRange = 2f;
            var beacon = new GameObject("Beacon");
            beacon.transform.SetParent(desk.transform, false);
            hotspot.Beacon = beacon.AddComponent<VisionBeaconSampler>();
            hotspot.Beacon.ParticleSystem = beacon.AddComponent<ParticleSystem>();
            // The renderer read here is the one that comes with the ParticleSystem added just
            // before.
            beacon.GetComponent<ParticleSystemRenderer>().material = new Material(Shader.Find("Particles/Additive"));
            hotspot.Beacon.ParticleSystemImpulse = new GameObject("Impulse").AddComponent<ParticleSystem>();
            hotspot.Beacon.ParticleSystemImpulse.transform.SetParent(beacon.transform, false);
            return hotspot.Beacon;
        }

        // The audio-source prefab of the global audio settings is engine content, not shipped; the vision's sounds
        // are named in the shipped settings, but their package is not there.
        private static UnityVisionSystem StartVision()
        {
            var sounds = ServiceLocator.GetService<ISoundManager>();
            var prefab = new GameObject("DefaultAudioSource");
            prefab.AddComponent<AudioSource>();
            // This single prefab replaces the settings' whole list of audio-source prefabs.
            sounds.AudioSettings.AudioSourcePrefabs = new[] { prefab };
            // seq_vision holds one Vision action that starts vis_study.
            ServiceLocator.GetService<ActionSequencePlayer>().PlaySequence(ServiceLocator.GetService<AssetPool>().GetComponentById<ISequenceComponent>("seq_vision"));
            // One frame lets the sequence run its action, so the vision is current before the
            // caller advances further.
            Frames.Run(1);
            // The cast exposes CurrentVision, which the rumble test polls to see the vision end.
            return (UnityVisionSystem)ServiceLocator.GetService<IVisionSystem>();
        }

        // The study with its camera, the ghost, the desk's hotspot and the player standing at it.
        private SceneObjectIdentifier Study(float timeout)
        {
            // The game's services must exist before the package can be loaded into them.
            GameStart.Start();
            TestLogic.Load(Package(timeout));
            IngameGui.IngameInput();
            // The post-processing behaviour goes on the director's camera override before the
            // switch, so it is in place when the study camera becomes current.
            _postProcessing = CameraScene.Director("cam_study", PickingType.Character).CameraOverride.gameObject.AddComponent<TweakablePostProcessingBehaviour>();
            ServiceLocator.GetService<ICameraManager>().SwitchToDirector("cam_study");
            _ghost = Ghost();
            _beacon = Desk();
            // The player stands exactly at the desk's position, (3, 0, 0).
            return TestLogic.Player("chr_david", new Vector3(3f, 0f, 0f));
        }

        [Fact]
        public void TheGhostSlowsDownWhileThePlayerStandsAtTheHotspotInItsTimeWindow()
        {
            // A timeout of 100 keeps the timeout sequence out of this test.
            var player = Study(100f);
            StartVision();
            var desk = ServiceLocator.GetService<AssetPool>().GetComponentById<IVisionHotspotComponent>("vhs_desk");

            // Ten frames with the player at the desk inside the window; speed and vignette are
            // read before the player leaves.
            Frames.Run(10);
            var speedAtDesk = _ghost.speed;
            var vignetteAtDesk = _postProcessing.VignetteIntensity;
            // (0, 0, 6) is about 6.7 from the desk at (3, 0, 0), well past its MaxRange of 2.
            player.transform.position = new Vector3(0f, 0f, 6f);
            Frames.Run(1);

            // While the player is at the desk the ghost nearly stops; once the player is away, a
            // single frame restores normal speed.
            Assert.InRange(speedAtDesk, 0f, 0.01f);
            // Precision 2 compares the vignette rounded to two decimals.
            Assert.Equal(0.15f, vignetteAtDesk, 2);
            Assert.Equal(1f, _ghost.speed);
            // Leaving the hotspot restores the ghost's speed but keeps the hotspot enabled and its
            // beacon active.
            Assert.True(desk.Enabled);
            Assert.True(_beacon.IsActive);
        }

        [Fact]
        public void LingeringAtTheHotspotRumblesThePadThenPlaysTheTimeoutSequenceAndEndsTheGame()
        {
            // A timeout of 1 lets lingering at the desk run out within the test.
            Study(1f);
            _pad = ReInput.controllers.AddJoystick("pad", Guid.Empty);
            // The stick is pushed for one frame and released before the vision starts, so no stick
            // input is held while it runs.
            _pad.SetAxis("LeftStickY", 0.5f);
            Frames.Run(1);
            _pad.SetAxis("LeftStickY", 0f);
            var vision = StartVision();

            // Rumble is sampled after 48 frames, while the player is still lingering at the desk.
            Frames.Run(48);
            var rumble = _pad.vibrationLeftMotor;
            // Waits until the vision system has no current vision, which here follows the timeout
            // and its seq_caught fade.
            Frames.Until(() => vision.CurrentVision == null);

            // After the vision the ghost is back to speed 1 and mobility is blocked, which the
            // test's name counts as the game ending.
            Assert.InRange(rumble, 0.4f, 0.8f);
            Assert.Equal(1f, _ghost.speed);
            Assert.False(ServiceLocator.GetService<IGameControl>().MayInteract(BlockOperations.Mobility));
        }
    }
}
