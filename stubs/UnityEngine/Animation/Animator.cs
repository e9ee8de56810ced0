// Stand-in for the Unity engine: Animator, which keeps its parameters and the state it was told to play, its time running over the state's clip.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        AnimatePhysics = 1,
        UnscaledTime = 2
    }

    public class Animator : Behaviour
    {
        private const string BaseLayerName = "Base Layer";
        private const string NotPlaying = "Animator is not playing an AnimatorController";

        private static readonly uint[] _crcTable = CreateCrcTable();
        /// <summary>
        /// Every name passed through StringToHash is kept here against its hash, and this is the
        /// only way a hash given to Play or a setter finds a name. A hash that StringToHash never
        /// made in this process names nothing, unlike Unity, which looks hashes up in the
        /// controller.
        /// </summary>
        private static readonly Dictionary<int, string> _hashedNames = new Dictionary<int, string>();

        private RuntimeAnimatorController _runtimeAnimatorController;

        // What the animator holds while it plays; readonly, so that Instantiate gives a copy a fresh one, as Unity does.
        private readonly Playback _playback = new Playback();

        private class State
        {
            public string Name;
            public int FullPathHash;
            public int ShortNameHash;
            public float NormalizedTime;
        }

        private class PlayRequest
        {
            public State Target;
            public float NormalizedTime;
            public bool CrossFade;
            public float TransitionDuration;
        }

        private class Parameter
        {
            public string Name;
            public int Hash;
            public AnimatorControllerParameterType Type;
            public float FloatValue;
            public int IntValue;
            public bool BoolValue;
        }

        private class Playback
        {
            public readonly List<Parameter> Parameters = new List<Parameter>();
            public bool ParametersDeclared;
            public State Current;
            public State Next;
            public float TransitionDuration;
            public float TransitionTime;
            public PlayRequest Pending;

            public void Reset()
            {
                Parameters.Clear();
                ParametersDeclared = false;
                Current = null;
                Next = null;
                TransitionDuration = 0f;
                TransitionTime = 0f;
                Pending = null;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _runtimeAnimatorController; }
            set
            {
                if (ReferenceEquals(_runtimeAnimatorController, value))
                {
                    return;
                }
                _runtimeAnimatorController = value;
                _playback.Reset();
            }
        }

        public bool isInitialized
        {
            get { return isActiveAndEnabled && _runtimeAnimatorController != null; }
        }

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode { get; set; }

        public int layerCount
        {
            // There is one layer while initialized, whatever the controller holds; Unity counts
            // the controller's layers.
            get { return isInitialized ? 1 : 0; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                if (!isInitialized)
                {
                    return new AnimatorControllerParameter[0];
                }
                // This list also holds parameters that a setter declared, which Unity's array,
                // taken from the controller, would not.
                return Parameters().Select(p => new AnimatorControllerParameter { name = p.Name, type = p.Type }).ToArray();
            }
        }

        public static int StringToHash(string name)
        {
            var crc = 0xFFFFFFFFu;
            name = name ?? string.Empty;
            foreach (var b in Encoding.UTF8.GetBytes(name))
            {
                crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            var hash = unchecked((int)~crc);
            lock (_hashedNames)
            {
                _hashedNames[hash] = name;
            }
            return hash;
        }

        public bool GetBool(int id)
        {
            var parameter = Access(id, AnimatorControllerParameterType.Bool, false);
            return parameter != null && parameter.BoolValue;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            var parameter = Access(id, AnimatorControllerParameterType.Bool, true);
            if (parameter != null)
            {
                parameter.BoolValue = value;
            }
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            var parameter = Access(id, AnimatorControllerParameterType.Float, false);
            return parameter == null ? 0f : parameter.FloatValue;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            var parameter = Access(id, AnimatorControllerParameterType.Float, true);
            if (parameter != null)
            {
                parameter.FloatValue = value;
            }
        }

        public int GetInteger(int id)
        {
            var parameter = Access(id, AnimatorControllerParameterType.Int, false);
            return parameter == null ? 0 : parameter.IntValue;
        }

        public void SetInteger(int id, int value)
        {
            var parameter = Access(id, AnimatorControllerParameterType.Int, true);
            if (parameter != null)
            {
                parameter.IntValue = value;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            RequestState(stateName, 0, layer, normalizedTime, false, 0f);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            RequestState(null, stateNameHash, layer, normalizedTime, false, 0f);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            RequestState(stateName, 0, layer, normalizedTimeOffset, true, normalizedTransitionDuration);
        }

        public void ForceStateNormalizedTime(float normalizedTime)
        {
            Play(0, 0, normalizedTime);
        }

        // Puts the current state at this time, in seconds.
        public void SetTime(double time)
        {
            var current = _playback.Current;
            if (!isInitialized || current == null)
            {
                return;
            }
            var length = LengthOf(current);
            if (length > 0f)
            {
                current.NormalizedTime = (float)(time / length);
            }
        }

        public void Update(float deltaTime)
        {
            if (isInitialized)
            {
                Advance(deltaTime);
            }
        }

        public bool IsInTransition(int layerIndex)
        {
            return IsLayer(layerIndex) && _playback.Next != null;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return IsLayer(layerIndex) ? InfoOf(_playback.Current) : default(AnimatorStateInfo);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return IsLayer(layerIndex) ? InfoOf(_playback.Next) : default(AnimatorStateInfo);
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            if (!IsLayer(layerIndex) || _playback.Next == null)
            {
                return default(AnimatorTransitionInfo);
            }
            return new AnimatorTransitionInfo(TransitionWeight());
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (!IsLayer(layerIndex))
            {
                return new AnimatorClipInfo[0];
            }
            return ClipInfoOf(_playback.Current, _playback.Next == null ? 1f : 1f - TransitionWeight());
        }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
        {
            if (!IsLayer(layerIndex) || _playback.Next == null)
            {
                return new AnimatorClipInfo[0];
            }
            return ClipInfoOf(_playback.Next, TransitionWeight());
        }

        internal override void EngineUpdate()
        {
            if (_runtimeAnimatorController != null)
            {
                // AnimatePhysics advances by Time.deltaTime here, the same as Normal, whereas
                // Unity steps such an animator in the physics loop.
                Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        private List<Parameter> Parameters()
        {
            if (!_playback.ParametersDeclared)
            {
                _playback.ParametersDeclared = true;
                foreach (var declared in _runtimeAnimatorController.Parameters)
                {
                    _playback.Parameters.Add(new Parameter { Name = declared.name, Hash = declared.nameHash, Type = declared.type });
                }
            }
            return _playback.Parameters;
        }

        // The parameter a getter reads or a setter writes. A setter declares a parameter the controller doesn't,
        // since the controllers here carry no more than the assets describe.
        private Parameter Access(int id, AnimatorControllerParameterType type, bool declare)
        {
            if (!isInitialized)
            {
                Debug.LogWarning(NotPlaying);
                return null;
            }
            var parameter = Parameters().FirstOrDefault(p => p.Hash == id);
            var name = NameOf(id);
            if (parameter == null)
            {
                if (!declare || name == null)
                {
                    Debug.LogWarning("Parameter '" + (name ?? "Hash " + id) + "' does not exist.");
                    return null;
                }
                parameter = new Parameter { Name = name, Hash = id, Type = type };
                _playback.Parameters.Add(parameter);
            }
            var matches = parameter.Type == type || type == AnimatorControllerParameterType.Bool && parameter.Type == AnimatorControllerParameterType.Trigger;
            if (!matches)
            {
                Debug.LogWarning("Parameter '" + parameter.Name + "' is a " + parameter.Type + " parameter, not a " + type + ".");
                return null;
            }
            return parameter;
        }

        private void RequestState(string stateName, int stateHash, int layer, float normalizedTime, bool crossFade, float transitionDuration)
        {
            if (!isInitialized)
            {
                Debug.LogWarning(NotPlaying);
                return;
            }
            if (layer != -1 && !IsLayer(layer))
            {
                return;
            }
            // StateNamed gives a state for any name, even one with no clip, so only an unknown
            // hash reaches the warning. Unity warns for any state its controller lacks.
            var target = stateName != null ? StateNamed(stateName) : StateHashed(stateHash);
            if (target == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            _playback.Pending = new PlayRequest { Target = target, NormalizedTime = normalizedTime, CrossFade = crossFade, TransitionDuration = transitionDuration };
        }

        private static State StateNamed(string name)
        {
            var dot = name.LastIndexOf('.');
            var shortName = dot < 0 ? name : name.Substring(dot + 1);
            var fullPath = dot < 0 ? BaseLayerName + "." + name : name;
            return new State { Name = shortName, FullPathHash = StringToHash(fullPath), ShortNameHash = StringToHash(shortName) };
        }

        // A hash names a state the animator has heard of; 0 stands for the current state.
        private State StateHashed(int hash)
        {
            if (hash == 0)
            {
                return _playback.Current == null ? null : StateNamed(_playback.Current.Name);
            }
            var name = NameOf(hash);
            return name == null ? null : StateNamed(name);
        }

        private static string NameOf(int hash)
        {
            string name;
            lock (_hashedNames)
            {
                return _hashedNames.TryGetValue(hash, out name) ? name : null;
            }
        }

        /// <summary>
        /// Only Play and CrossFade change the state here; parameters drive no transitions, unlike
        /// Unity, where the controller's transitions fire on them.
        /// </summary>
        private void Advance(float deltaTime)
        {
            ApplyPending();
            if (_playback.Current == null)
            {
                return;
            }
            var delta = deltaTime * speed;
            Step(_playback.Current, delta);
            if (_playback.Next != null)
            {
                Step(_playback.Next, delta);
                _playback.TransitionTime += Math.Abs(delta);
                if (_playback.TransitionTime >= _playback.TransitionDuration)
                {
                    _playback.Current = _playback.Next;
                    _playback.Next = null;
                }
            }
        }

        private void ApplyPending()
        {
            var request = _playback.Pending;
            if (request == null)
            {
                return;
            }
            _playback.Pending = null;
            var target = request.Target;
            var current = _playback.Current;
            var keepTime = float.IsNegativeInfinity(request.NormalizedTime);
            target.NormalizedTime = keepTime ? 0f : request.NormalizedTime;
            if (!request.CrossFade)
            {
                _playback.Next = null;
                if (keepTime && current != null && current.FullPathHash == target.FullPathHash)
                {
                    return;
                }
                _playback.Current = target;
                return;
            }
            var duration = current == null ? 0f : request.TransitionDuration * LengthOf(current);
            if (!(duration > 0f) || float.IsInfinity(duration))
            {
                _playback.Current = target;
                _playback.Next = null;
                return;
            }
            _playback.Next = target;
            _playback.TransitionDuration = duration;
            _playback.TransitionTime = 0f;
        }

        private void Step(State state, float delta)
        {
            var length = LengthOf(state);
            if (length > 0f)
            {
                state.NormalizedTime += delta / length;
            }
        }

        private AnimationClip ClipOf(State state)
        {
            // A state plays the clip named after its short name, so every path ending in the same
            // name, such as 'Base Layer.Run' and 'Other.Run', gets the same clip. Unity takes the
            // motion that each state is given in the controller.
            return state == null || _runtimeAnimatorController == null ? null : _runtimeAnimatorController.FindClip(state.Name);
        }

        private float LengthOf(State state)
        {
            var clip = ClipOf(state);
            return clip == null ? 0f : clip.length;
        }

        private float TransitionWeight()
        {
            return _playback.TransitionDuration > 0f ? Mathf.Clamp01(_playback.TransitionTime / _playback.TransitionDuration) : 1f;
        }

        private AnimatorStateInfo InfoOf(State state)
        {
            if (state == null)
            {
                return default(AnimatorStateInfo);
            }
            var clip = ClipOf(state);
            // loop follows whether the clip's wrapMode is Loop, whereas Unity reads the clip's own
            // looping setting.
            return new AnimatorStateInfo(state.FullPathHash, state.ShortNameHash, state.NormalizedTime, LengthOf(state), clip != null && clip.wrapMode == WrapMode.Loop);
        }

        private AnimatorClipInfo[] ClipInfoOf(State state, float weight)
        {
            var clip = ClipOf(state);
            return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(clip, weight) };
        }

        private bool IsLayer(int layerIndex)
        {
            if (!isInitialized)
            {
                return false;
            }
            if (layerIndex < 0 || layerIndex >= layerCount)
            {
                Debug.LogError("Invalid Layer Index '" + layerIndex + "'");
                return false;
            }
            return true;
        }

        private static uint[] CreateCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var c = i;
                for (var k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[i] = c;
            }
            return table;
        }
    }
}
