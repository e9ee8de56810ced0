/*
 * Tests effect wiring. A sequence's scene object messages reach a cloth modifier and an
 * event-based effect trigger. A particle mesh setter binds to the skinned mesh of a target scene
 * object. A post-processing behaviour blends the colour grading of two profiles by a factor. The
 * first two tests create their scene objects first and rebuild the scene object map before using
 * them.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Effects;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    public class EffectsTests : IDisposable
    {
        /// <summary>
        /// The sequence's actions are escaped XML inside the Actions property, and each one sends a
        /// message to a single scene object by asset id.
        /// </summary>
        private const string Package = @"<package name=""test"">
  <asset id=""seq_storm""><component type=""SequenceComponent""/><property name=""Actions"">&lt;actions&gt;
    &lt;action type=""SceneObjectMessage"" SceneObjectId=""obj_curtain"" Message=""cloth_disable_gravity""/&gt;
    &lt;action type=""SceneObjectMessage"" SceneObjectId=""obj_lamp"" Message=""lamp_flicker""/&gt;&lt;/actions&gt;</property></asset>
</package>";

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void ASequencesSceneObjectMessagesReachTheClothAndTheEffectTrigger()
        {
            GameStart.Start();
            TestLogic.Load(Package);
            var curtain = TestLogic.SceneObject("obj_curtain", Vector3.zero);
            curtain.gameObject.AddComponent<ClothModifier>();
            var cloth = new GameObject("fabric").AddComponent<Cloth>();
            cloth.transform.SetParent(curtain.transform, false);
            var lamp = TestLogic.SceneObject("obj_lamp", Vector3.zero);
            var flickers = 0;
            var flicker = new UnityEventEffects { EffectEventID = "lamp_flicker", EffectEvent = new UnityEvent() };
            // The counter records how many times the lamp_flicker event fires, and exactly one
            // action in the sequence targets it.
            flicker.EffectEvent.AddListener(() => flickers++);
            lamp.gameObject.AddComponent<EffectTrigger>().Events = new[] { flicker };
            ServiceLocator.GetService<ISceneObjectMap>().Rebuild();

            var storm = ServiceLocator.GetService<AssetPool>().GetComponentById<ISequenceComponent>("seq_storm");
            ServiceLocator.GetService<ActionSequencePlayer>().PlaySequence(storm);
            // Both results are read only after three frames, so the test does not need the actions
            // to run at once when the sequence is played.
            Frames.Run(3);

            Assert.False(cloth.useGravity);
            Assert.Equal(1, flickers);
        }

        [Fact]
        public void TheParticlesOfAnEffectEmitFromTheBodyOfItsTargetCharacter()
        {
            GameStart.Start();
            var ghost = TestLogic.SceneObject("chr_ghost", Vector3.zero);
            var body = new GameObject("body").AddComponent<SkinnedMeshRenderer>();
            body.transform.SetParent(ghost.transform, false);
            var aura = TestLogic.SceneObject("fx_ghost_aura", Vector3.zero);
            var setter = aura.gameObject.AddComponent<ParticleSystemMeshSetter>();
            setter.TargetSceneObjectId = "chr_ghost";
            setter.TargetParticleSystem = aura.gameObject.AddComponent<ParticleSystem>();

            ServiceLocator.GetService<ISceneObjectMap>().Rebuild();

            // No frames run after the rebuild, so the body renderer must already be bound when
            // Rebuild returns.
            Assert.Same(body, setter.TargetParticleSystem.shape.skinnedMeshRenderer);
        }

        [Fact]
        public void TheCameraBlendsTheColourGradingOfTwoProfiles()
        {
            var day = ScriptableObject.CreateInstance<PostProcessingProfile>();
            var night = ScriptableObject.CreateInstance<PostProcessingProfile>();
            var grading = night.colorGrading.settings;
            grading.basic.saturation = 0.2f;
            grading.basic.postExposure = -1f;
            night.colorGrading.settings = grading;
            var camera = new GameObject("Camera");
            // The object is inactive while its profiles and factor are assigned, so the
            // behaviour's Awake and OnEnable find them set on activation.
            camera.SetActive(false);
            var postProcessing = camera.AddComponent<BlendablePostProcessingBehaviour>();
            postProcessing.DefaultProfile = day;
            postProcessing.ProfileA = day;
            postProcessing.ProfileB = night;
            postProcessing.Factor = 0.5f;
            camera.SetActive(true);

            Frames.Run(1);

            var blended = postProcessing.profile.colorGrading.settings.basic;
            // With factor 0.5, saturation is 0.5 × 1 + 0.5 × 0.2 = 0.6 and post exposure is 0.5 ×
            // 0 + 0.5 × −1 = −0.5, each checked to 4 decimal places.
            Assert.Equal(0.6f, blended.saturation, 4);
            Assert.Equal(-0.5f, blended.postExposure, 4);
            // Day keeps saturation 1, so the blend is written into the behaviour's own profile and
            // ProfileA is left unchanged.
            Assert.Equal(1f, day.colorGrading.settings.basic.saturation);
        }
    }
}
