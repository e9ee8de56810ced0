/*
 * Checks speech clips, which are loaded from a "lang/<code>/speech.data" bundle picked by the
 * "lang_speech" setting. A clip plays on the "Speech" mixer group at the speaker's transform.
 * While it plays, the FacialController driven by its source moves the jaw and eyelid bones through
 * expression frames. Speech that can't be found gives a dummy playback that ends at once and hands
 * its playback item back for reuse. PlayCutsceneSpeech returns null for a missing id. AddFace,
 * Bone and Frame build the smallest character that can show this.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.Emotion;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Audio
{
    public class SpeechTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void SpeechPlaysFromTheChosenLanguageAtTheSpeakerWhoseFaceMovesWithIt()
        {
            var game = new AudioGame();
            game.AddLanguage("de", SystemLanguage.German);
            game.AddClip("lang/en/speech.data", "spk_hello", 1f);
            // The German clip is 1.5 s and the English one 1 s, so the clip length shows which
            // bundle was used.
            game.AddClip("lang/de/speech.data", "spk_hello", 1.5f);
            game.Start();
            var config = ServiceLocator.GetService<IConfig>();
            config.SetValue("lang_speech", "de");
            // SetValue alone is not enough; Apply makes the language change take effect before
            // speech is played.
            config.Apply();
            var face = AddFace(new Vector3(2, 0, 1));
            var jaw = face.transform.Find("jaw");
            var eyelid = face.transform.Find("eyelid");
            var text = new Asset("spk_hello").GetOrCreateComponent<ISpokenTextComponent>();

            var speech = game.Sound.PlaySpeech(face.transform, text);
            // Linking the source to the face is what lets the face move with the speech.
            face.SetCurrentSpeech(speech.Source);
            float mouthOpened = 0f, eyesShut = 0f;
            for (var frame = 0; frame < 60; frame++)
            {
                Frames.Run(1);
                // Jaw offsets that open the mouth are negative, so the largest negated y is the
                // widest opening seen.
                mouthOpened = Math.Max(mouthOpened, -jaw.localPosition.y);
                eyesShut = Math.Max(eyesShut, -eyelid.localPosition.y);
            }
            // Captured after 60 frames while the source still exists. The extra 40 frames below
            // let the speech finish so IsDone can be checked.
            var played = speech.Clip.length + " s on " + speech.Source.outputAudioMixerGroup.name + " at " + speech.Source.transform.position;
            Frames.Run(40);

            Assert.Equal("1.5 s on Speech at " + new Vector3(2, 0, 1), played);
            // The widest jaw frame is -0.01 (phoneme A), so the expected opening lies between
            // 0.002 and 0.02. The eyelid moves by at most 0.004 on the eyes-shut expression, so
            // the expected range is 0.003 to 0.005.
            Assert.InRange(mouthOpened, 0.002f, 0.02f);
            Assert.InRange(eyesShut, 0.003f, 0.005f);
            Assert.True(speech.IsDone);
        }

        [Fact]
        public void SpeechThatIsNotFoundEndsWithoutADummyClipAndGivesItsSourceBack()
        {
            var game = new AudioGame();
            game.AddClip("lang/en/speech.data", "spk_hello", 1f);
            game.Start();

            var missing = game.Sound.PlaySpeech(null, new Asset("spk_missing").GetOrCreateComponent<ISpokenTextComponent>());
            // Kept so the later check can see that the same item is handed out again.
            var missingItem = missing.AudioPlaybackItem;
            Frames.Run(2);
            var hello = game.Sound.PlaySpeech(null, new Asset("spk_hello").GetOrCreateComponent<ISpokenTextComponent>());
            var missingInCutscene = game.Sound.PlayCutsceneSpeech("spk_missing");

            Assert.Null(missingInCutscene);
            Assert.True(missing.IsDummyPlayback);
            Assert.True(missing.IsDone);
            // The hello speech getting the missing speech's item shows the dummy playback gave its
            // source back.
            Assert.Same(missingItem, hello.AudioPlaybackItem);
        }

        // A face as a character prefab holds one: the bones, and the expressions 0-3 (the phonemes M, A, E, O) and 4 (eyes shut) that move them.
        private static FacialController AddFace(Vector3 position)
        {
            var character = new GameObject("kira");
            // Unity wakes components only when the object turns active, so the controller sees its
            // bones and frames only once they are all in place.
            character.SetActive(false);
            character.transform.position = position;
            character.AddComponent<Animator>();
            var jaw = Bone(character, "jaw");
            var eyelid = Bone(character, "eyelid");
            var face = character.AddComponent<FacialController>();
            face.headBone = Bone(character, "head");
            face.LeftEyeBone = Bone(character, "eye_L");
            face.RightEyeBone = Bone(character, "eye_R");
            // One jaw offset per expression index 0 to 4. For example M raises the jaw by 0.002, A
            // lowers it furthest by 0.01, and eyes shut leaves it at 0.
            var jawOffsets = new[] { 0.002f, -0.01f, -0.005f, -0.008f, 0f };
            for (var expression = 0; expression < jawOffsets.Length; expression++)
            {
                face._expressions[expression]._frames.Add(Frame(jaw, jawOffsets[expression]));
                // Only expression 4 moves the eyelid, down by 0.004; the phonemes give it a zero
                // frame.
                face._expressions[expression]._frames.Add(Frame(eyelid, expression == 4 ? -0.004f : 0f));
            }
            character.SetActive(true);
            return face;
        }

        private static Transform Bone(GameObject character, string name)
        {
            var bone = new GameObject(name).transform;
            // With worldPositionStays false the bone keeps a zero local position, so it sits at
            // the character's origin and frame offsets read directly as local y.
            bone.SetParent(character.transform, false);
            return bone;
        }

        private static SerializableFacialExpressionSet.Frame Frame(Transform bone, float offset)
        {
            // Identity rotations leave only the position offset to change a bone.
            return new SerializableFacialExpressionSet.Frame { Target = bone, Position = new Vector3(0, offset, 0), Rotation = Quaternion.identity, TotalRot = Quaternion.identity };
        }
    }
}
