/*
 * Checks the spoken text view, voices, sound effects and music that speech actions drive. The
 * stage receives two sequences plus texts and a speaker. Its data callback writes a resource
 * manifest and silent wave files into a copy of the data folder, so the effect, the cutscene voice
 * and the music have files to load. The test builds the SpokenText view model with a prefab
 * widget, loads the logic, gives the sound manager audio source prefabs, and places and registers
 * the speaker's prop. It then plays the dialog sequence through a skip to its end, and finally
 * aborts the interrupted sequence while it plays.
 */
using System;
using System.IO;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Sequences
{
    public class SpeechTests : IDisposable
    {
        /// <summary>
        /// A Speech with a 0.5 s Delay, a sound synced to sequence time, looping music and a
        /// cutscene voice. Its Speeches list gives each text id followed by two times; the last
        /// time, 1, matches the one-second cs_intro file written below.
        /// </summary>
        private const string Dialog = @"
<action type=""Speech"" Text=""txt_hello"" Delay=""0.5""/>
<action type=""Sound"" SoundId=""sfx@knock"" SyncronizeSequenceTime=""true""/>
<action type=""PlayMusic"" MusicId=""theme"" Priority=""1"" Loop=""true""/>
<action type=""CutsceneSpeech"" SoundId=""cs_intro"" UseSyncronizeOffset=""true"" Speeches=""txt_a 0 0.5; txt_b 0.5 1""/>";

        /// <summary>
        /// Both actions share the SyncGroup "both", and the test expects both texts on screen
        /// together, not one after the other.
        /// </summary>
        private const string Interrupted = @"
<action type=""Speech"" Text=""txt_hello"" SyncGroup=""both""/>
<action type=""CutsceneSpeech"" SoundId=""cs_intro"" UseSyncronizeOffset=""true"" Speeches=""txt_a 0 5"" SyncGroup=""both""/>";

        /// <summary>
        /// The speaker spk_david lists the actor name chr_david. The test places a prop of that
        /// name and expects the greeting's audio to play at that prop's position.
        /// </summary>
        private const string Texts = @"
<asset id=""spk_david""><component type=""SpeakerComponent""/><property name=""ActorNames"">chr_david</property></asset>
<asset id=""txt_hello""><component type=""SpokenTextComponent""/><property name=""Content"">Hello there</property><property name=""Speaker"">spk_david</property></asset>
<asset id=""txt_a""><component type=""SpokenTextComponent""/><property name=""Content"">It was a dark night.</property></asset>
<asset id=""txt_b""><component type=""SpokenTextComponent""/><property name=""Content"">And cold.</property></asset>";

        /// <summary>
        /// Declares one budget, sounds, and one package, sfx, loaded on boot; knock.wav is written
        /// under gamedata/sounds/sfx to match.
        /// </summary>
        private const string Manifest = @"{ ""m_Script"": ""GalsaNia.BlackMirror.ResourceSystem.ResourceManifest"",
  ""Budgets"": [ { ""Name"": ""sounds"", ""TypeBudgets"": [], ""Usage"": 1 } ],
  ""Packages"": [ { ""Name"": ""sfx"", ""BaseFolder"": """", ""BudgetName"": ""sounds"", ""AllowedDependencies"": [], ""LoadOnBoot"": true } ],
  ""Scenes"": [], ""ScenePackages"": [] }";

        private readonly SequenceStage _stage = new SequenceStage(SequenceStage.Sequence("seq_dialog", Dialog) + SequenceStage.Sequence("seq_interrupted", Interrupted) + Texts, data =>
        {
            File.WriteAllText(Path.Combine(data, "gamedata", "root", "resources_manifest.asset"), Manifest);
            // Lengths: knock is 2 s, cs_intro is 1 s to match the Speeches times, and theme is 10
            // s and looped.
            Write(Path.Combine(data, "gamedata", "sounds", "sfx", "knock.wav"), 2f);
            Write(Path.Combine(data, "lang", "en", "speech.data", "cs_intro.wav"), 1f);
            Write(Path.Combine(data, "BlackMirror_Data", "Resources", "audio", "music", "theme.wav"), 10f);
        });

        public void Dispose()
        {
            _stage.Dispose();
        }

        [Fact]
        public void SpeechActionsShowTheirTextsWhileTheVoiceSpeaksAndSoundAndMusicPlay()
        {
            var view = _stage.AddViewModel<SpokenTextViewModel>("SpokenText");
            view.SpokenTextParent = new GameObject("texts", typeof(RectTransform)).GetComponent<RectTransform>();
            var widget = new GameObject("text", typeof(RectTransform)).AddComponent<SpokenTextWidget>();
            widget.TextLabel = widget.gameObject.AddComponent<Text>();
            widget.LayoutElement = widget.gameObject.AddComponent<LayoutElement>();
            view.SpokenTextPrefab = widget;
            _stage.LoadLogic();
            var sound = (SoundManager)ServiceLocator.GetService<ISoundManager>();
            // Set after LoadLogic and before any sequence plays; each prefab is a bare GameObject
            // with an AudioSource.
            sound.AudioSettings.AudioSourcePrefabs = new[] { AudioPrefab("DefaultAudioSource"), AudioPrefab("2DAudioSource") };
            var david = Scenery.Prop("chr_david", new Vector3(1f, 0f, 2f));
            // Registers the prop in the scene object map so that the speaker's actor name can be
            // found in the scene.
            _stage.IdentifySceneObjects();
            // Joins the texts of the widgets that still hold a spoken text, comma-separated, in
            // the view's order. An empty string means nothing is shown; with both interrupted
            // texts up it reads "Hello there,It was a dark night.".
            Func<string> shown = () => string.Join(",", view.SpokenTexts.Where(w => w.SpokenText != null).Select(w => w.Text));

            _stage.Play("seq_dialog");
            // Waits for the greeting and for any playback item sitting exactly at the prop's
            // position.
            Frames.Until(() => shown() == "Hello there" && UnityEngine.Object.FindObjectsOfType<AudioPlaybackItem>().Any(i => i.transform.position == david.transform.position));
            var skipped = Time.time;
            _stage.Player.Skip();
            Frames.Until(() => shown() == string.Empty);
            // The test expects the text to clear about 0.5 s after the skip, the Speech action's
            // Delay, with 0.1 s of tolerance either way.
            Assert.InRange(Time.time - skipped, 0.4f, 0.6f);
            Frames.Until(() => shown() == "It was a dark night.");
            Frames.Until(() => shown() == "And cold.");
            // All three clips must still be playing while the last cutscene text is up.
            Assert.True(Playing("knock") && Playing("theme") && Playing("cs_intro"));
            Frames.Until(() => !_stage.Player.IsActive);
            Assert.Equal(string.Empty, shown());

            var interrupted = _stage.Play("seq_interrupted");
            Frames.Until(() => shown() == "Hello there,It was a dark night." && Playing("cs_intro"));
            // No frame runs between the abort and the asserts, so the texts must clear and the
            // voice must stop within this call.
            _stage.Player.AbortSequence(interrupted);

            Assert.Equal(string.Empty, shown());
            Assert.False(Playing("cs_intro"));
        }

        private static bool Playing(string clip)
        {
            // Compares clip names, which the test expects to be the file name without its
            // extension, such as knock for knock.wav.
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);
        }

        private static GameObject AudioPrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.AddComponent<AudioSource>();
            return prefab;
        }

        // A silent wave file of the given length.
        private static void Write(string file, float seconds)
        {
            // The folders under the copied data folder may not exist yet, so they are created
            // first.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, Audio.AudioGame.Wav(seconds, 0f));
        }
    }
}
