using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.SoundSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

namespace BlackMirror.Tests.Audio
{
    // The game started on a copy of the shipped data with the engine content the sound system loads from the root bundle's
    // global audio settings (a mixer with its groups and snapshots, the audio-source prefabs, the character sounds), and with
    // the clips a test adds: bundle files (sound packages, speech) and music under Resources.
    public class AudioGame
    {
        public const string Package = "sfx";
        public const string PackageBundle = "gamedata/" + Package;

        private readonly string _folder;
        private readonly Dictionary<string, string> _bundles = new Dictionary<string, string>();
        private readonly List<UnityEngine.Object> _content = new List<UnityEngine.Object>();

        public AudioGame()
        {
            _folder = Path.Combine(Path.GetTempPath(), "bm-data-" + Guid.NewGuid().ToString("N"));
            Copy(GameStart.DataFolder, _folder);
            Directory.CreateDirectory(Path.Combine(_folder, "BlackMirror_Data"));
        }

        public AudioMixer Mixer { get; private set; }

        public AudioMixerSnapshot LoadingSnapshot { get; private set; }

        public CharacterAudioSettings Characters { get; private set; }

        public ISoundManager Sound
        {
            get { return ServiceLocator.GetService<ISoundManager>(); }
        }

        public void AddClip(string bundle, string name, float seconds, float amplitude = 0.5f)
        {
            AddFile(bundle, name + ".wav", Wav(seconds, amplitude));
        }

        // A collection asset; its clips are engine content that the asset refers to by instance id.
        public void AddCollection(string bundle, string name, params string[] clipNames)
        {
            var entries = clipNames.Select(clip => "{ \"clip\": " + Ref(Keep(AudioClip.LoadWav(clip, Wav(0.3f, 0.5f)))) + ", \"chance\": 0.5 }");
            var json = "{ \"m_Script\": \"GalsaNia.Audio.AudioCollection\", \"entries\": [" + string.Join(", ", entries) + "]"
                + ", \"RandomSilence\": {}, \"RandomVolume\": {}, \"RandomPitch\": {}, \"CustomSettings\": {} }";
            AddFile(bundle, name + ".asset", Encoding.UTF8.GetBytes(json));
        }

        public void AddFile(string bundle, string fileName, byte[] data)
        {
            string staging;
            if (!_bundles.TryGetValue(bundle, out staging))
            {
                staging = Path.Combine(Path.GetTempPath(), "bm-bundle-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(staging);
                _bundles.Add(bundle, staging);
            }
            File.WriteAllBytes(Path.Combine(staging, fileName), data);
        }

        public void AddMusic(string musicId, float seconds)
        {
            var folder = Path.Combine(_folder, "BlackMirror_Data", "Resources", "audio", "music");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, musicId + ".wav"), Wav(seconds, 0.5f));
        }

        public void AddLanguage(string language, SystemLanguage systemLanguage)
        {
            var folder = Path.Combine(_folder, "lang", language);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "info.json"), "{ \"SystemLanguage\": " + (int)systemLanguage + ", \"Name\": \"" + language + "\", \"Speech\": true }");
            File.WriteAllText(Path.Combine(folder, "loca.csv"), string.Empty);
        }

        // Starts the game and runs it until the sound system and the listener are initialized; then the ingame input is set up and the sound package, if a test added one, is loaded.
        public void Start()
        {
            foreach (var bundle in _bundles)
            {
                Directory.Move(bundle.Value, Path.Combine(_folder, bundle.Key));
            }
            GameStart.Start(_folder, Prepare);
            Frames.Until(() => Sound != null && ((IInitializable)Sound).IsInitialized && ((IInitializable)ServiceLocator.GetService<IAudioListenerControl>()).IsInitialized);
            // the GUI scene isn't shipped: of it the event system and the input footer, then what the user interface manager does once it has loaded
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var footer = new GameObject("InputFooter").AddComponent<InputFooter>();
            footer.FooterElementParent = new GameObject("Elements").AddComponent<RectTransform>();
            Frames.Run(1);
            ServiceLocator.GetService<IIngameInputManager>().Initialize();
            if (_bundles.ContainsKey(PackageBundle))
            {
                var request = ServiceLocator.GetService<IResourcePackageManager>().RequestPackage(Package, "active_scene");
                Frames.Until(() => request.IsDone);
            }
        }

        // The player character as a loaded scene and the game control make it: a character in the scene object map, then the change of character.
        public SceneObjectIdentifier AddPlayer(string assetId, Vector3 position)
        {
            var representation = new GameObject(assetId);
            representation.transform.position = position;
            representation.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController(assetId, null, null);
            representation.AddComponent<CharacterAnimatorController>();
            representation.AddComponent<CharacterMovementController>();
            var identifier = representation.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = assetId;
            ServiceLocator.GetService<ISceneObjectMap>().InsertItem(identifier);
            var character = identifier.LogicAsset.GetOrCreateComponent<IContextReciever>();
            ServiceLocator.GetService<IMessageBus>().Publish(new PlayerCharacterChangedMessages(ServiceLocator.GetService<IGameControl>(), null, character));
            return identifier;
        }

        // What the game control announces when it has entered a location.
        public void ChangeContext(string contextId)
        {
            var context = new Asset(contextId).GetOrCreateComponent<IContextProvider>();
            context.Owner.Properties["Layer"] = "location";
            var message = new CurrentContextChangedMessage(ServiceLocator.GetService<IGameControl>(), "location", null, context, string.Empty);
            ServiceLocator.GetService<IMessageBus>().Publish(message);
        }

        // The clips the pooled sources play, with where they play them.
        public static List<string> Playing()
        {
            return UnityEngine.Object.FindObjectsOfType<AudioPlaybackItem>().Where(i => i.Source.isPlaying)
                .Select(i => i.Source.clip.name + " at " + i.transform.position).OrderBy(p => p).ToList();
        }

        public float Volume(string parameter)
        {
            float value;
            return Mixer.GetFloat(parameter, out value) ? value : float.NaN;
        }

        // A mono 16-bit clip of a 200 Hz sine of the given amplitude.
        public static byte[] Wav(float seconds, float amplitude)
        {
            const int rate = 8000;
            var samples = (int)(seconds * rate);
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + samples * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(rate);
            writer.Write(rate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(samples * 2);
            for (var i = 0; i < samples; i++)
            {
                writer.Write((short)(Math.Sin(2 * Math.PI * 200 * i / rate) * amplitude * short.MaxValue));
            }
            writer.Flush();
            return stream.ToArray();
        }

        private void Prepare()
        {
            AudioSettings.driverCapabilities = AudioSpeakerMode.Mode5point1;
            Mixer = Keep(new AudioMixer("Master"));
            var master = Keep(new AudioMixerGroup(Mixer, "Master"));
            var music = Keep(new AudioMixerGroup(Mixer, "Music"));
            var sfx = Keep(new AudioMixerGroup(Mixer, "Sfx"));
            var speech = Keep(new AudioMixerGroup(Mixer, "Speech"));
            var ui = Keep(new AudioMixerGroup(Mixer, "UI"));
            var defaultSnapshot = Keep(new AudioMixerSnapshot(Mixer, "Default"));
            LoadingSnapshot = Keep(new AudioMixerSnapshot(Mixer, "Loading"));
            Characters = Keep(ScriptableObject.CreateInstance<CharacterAudioSettings>());
            Characters.characterSounds = new CharacterAudioSettings.CharacterSoundCollection { characters = new List<CharacterAudioSettings.CharacterSoundSettings>() };
            var prefabs = new[] { "DefaultAudioSource", "InternalVoiceAudioSource", "2DAudioSource" }.Select(name =>
            {
                var prefab = Keep(new GameObject(name));
                prefab.AddComponent<AudioSource>().playOnAwake = false;
                return prefab;
            }).ToList();

            var json = new StringBuilder();
            json.Append("{ \"m_Script\": \"GalsaNia.Audio.GlobalAudioSettings\"");
            json.Append(", \"MasterGroup\": " + Ref(master));
            json.Append(", \"MusicModule\": { \"DefaultMixerGroup\": " + Ref(music) + " }");
            json.Append(", \"SfxModule\": { \"DefaultMixerGroup\": " + Ref(sfx) + " }");
            json.Append(", \"StepSoundModule\": { \"DefaultMixerGroup\": " + Ref(sfx) + " }");
            json.Append(", \"SpeechModule\": { \"DefaultMixerGroup\": " + Ref(speech) + " }");
            json.Append(", \"UIModule\": { \"DefaultMixerGroup\": " + Ref(ui) + ", \"DefaultAudioPrefabName\": \"2DAudioSource\", \"SoundMapping\": ["
                + "{ \"Type\": " + (int)UISoundType.ClickDefault + ", \"SoundId\": \"sfx@click\" }] }");
            json.Append(", \"VisionModule\": { \"DefaultMixerGroup\": " + Ref(sfx) + ", \"VisionEnter\": \"sfx@vision_enter\", \"VisionExit\": \"sfx@vision_exit\""
                + ", \"VisionLoop\": \"sfx@vision_loop\", \"TimeoutLoop\": \"sfx@vision_timeout\", \"BeaconSfx\": \"sfx@beacon\" }");
            json.Append(", \"CharacterAudioSettings\": " + Ref(Characters));
            json.Append(", \"AdditionalMixerGroups\": []");
            json.Append(", \"AudioSourcePrefabs\": [" + string.Join(", ", prefabs.Select(Ref)) + "]");
            json.Append(", \"DefaultSnapshot\": " + Ref(defaultSnapshot) + ", \"LoadingSnaphot\": " + Ref(LoadingSnapshot));
            json.Append(" }");
            File.WriteAllText(Path.Combine(_folder, "gamedata", "root", "Settings.asset"), json.ToString());
        }

        private T Keep<T>(T content) where T : UnityEngine.Object
        {
            _content.Add(content);
            return content;
        }

        private static string Ref(UnityEngine.Object content)
        {
            return "{ \"instanceID\": " + content.GetInstanceID().ToString(CultureInfo.InvariantCulture) + " }";
        }

        private static void Copy(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }
            foreach (var folder in Directory.GetDirectories(source))
            {
                Copy(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
