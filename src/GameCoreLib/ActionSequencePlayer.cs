/*
 * Runs sequences whose actions are built by reflection from attribute dictionaries. It keeps a
 * list of running playbacks and a queue of main sequences waiting their turn. PlaySequence turns
 * each action's data into a SeqAction through CreateAction, GetActionType and FindActionType, then
 * either starts the playback or queues it. Update advances every playback, drops finished ones and
 * moves the next waiting main sequence in. PlaySequence, AbortSequence and Update end in
 * PublishChanges, which posts a bus message only when the active or blocking state flips. Without
 * an update provider, the owner must call Update itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Sequence;
using GalsaNia.GameCoreLib.Sequence.Actions;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.GameCoreLib
{
    // Plays sequences, advancing them every frame. Main sequences play one at a time: a new one aborts the playing
    // main sequence if that is interuptible, and waits for its end otherwise. Other sequences play alongside.
    public class ActionSequencePlayer
    {
        /// <summary>
        /// Shared by all players and guarded by a lock. It caches misses as null too, so an unknown
        /// name is only searched for once.
        /// </summary>
        private static readonly Dictionary<string, Type> _actionTypes = new Dictionary<string, Type>();

        private readonly IMessageBus _bus;
        private readonly List<SequencePlayback> _playbacks = new List<SequencePlayback>();
        /// <summary>
        /// Holds main sequences that arrived while a non-interruptible main sequence was playing;
        /// they start in arrival order.
        /// </summary>
        private readonly Queue<SequencePlayback> _waitingMainSequences = new Queue<SequencePlayback>();
        private int _lastPlaybackId;
        /// <summary>
        /// The last published states, so PublishChanges reports only changes, not every call.
        /// </summary>
        private bool _active;
        private bool _blocking;

        public ActionSequencePlayer(IMessageBus bus, IUpdateProvider updater)
        {
            _bus = bus;
            if (updater != null)
            {
                updater.RegisterUpdate(Update, UpdateType.Default);
            }
            else
            {
                Logger.Log("ActionSequencePlayer: no IUpdateProvider, sequences advance only through Update(dt)");
            }
        }

        public bool IsActive
        {
            // Waiting main sequences count too, so the player stays active while something is
            // still queued.
            get { return _playbacks.Count > 0 || _waitingMainSequences.Count > 0; }
        }

        public bool IsBlocking
        {
            // Playbacks that are done but not yet removed don't block.
            get { return _playbacks.Any(p => p.IsBlocking && !p.Done); }
        }

        public SequencePlayback PlayingMainSequence
        {
            get { return _playbacks.FirstOrDefault(p => p.IsMain && !p.Done); }
        }

        public IEnumerable<SequencePlayback> PlayingSequences
        {
            // Returns a copy, so callers can enumerate it while the player adds or removes
            // playbacks.
            get { return _playbacks.ToList(); }
        }

        // Plays the sequence from the given trigger (-1: from its start); its first actions start on the next update.
        // Returns the playback's id, which AbortSequence takes.
        public int PlaySequence(ISequenceComponent sequence, int trigger = -1, bool main = true)
        {
            if (sequence == null)
            {
                Logger.Log("ActionSequencePlayer: no sequence to play");
                return -1;
            }
            var sequenceId = sequence.GetAssetId();
            // The index is the position in the data, taken before unknown actions are filtered
            // out. With data [A, unknown, B], the ids end in #0 and #2.
            var actions = sequence.GetActions().Select((data, index) => CreateAction(data, sequenceId, index)).Where(a => a != null).ToList();
            // Ids start at 1 and only grow per player, so -1 never names a playback.
            var playback = new SequencePlayback(++_lastPlaybackId, sequence, main, actions, trigger);
            var playingMain = PlayingMainSequence;
            if (main && playingMain != null && !playingMain.IsInteruptible)
            {
                _waitingMainSequences.Enqueue(playback);
            }
            else
            {
                // Non-main sequences never touch the playing main sequence; they just join the
                // list.
                if (main && playingMain != null)
                {
                    playingMain.Abort();
                    _playbacks.Remove(playingMain);
                }
                _playbacks.Add(playback);
            }
            PublishChanges();
            return playback.Id;
        }

        // Aborts the sequence the id names, or every sequence for -1.
        public void AbortSequence(int playbackId = -1)
        {
            // -1 also empties the queue, so no waiting main sequence starts afterwards.
            if (playbackId == -1)
            {
                _waitingMainSequences.Clear();
            }
            else if (_waitingMainSequences.Any(p => p.Id == playbackId))
            {
                // Queue has no remove, so the queue is rebuilt without that id while keeping the
                // order of the others.
                var waiting = _waitingMainSequences.Where(p => p.Id != playbackId).ToList();
                _waitingMainSequences.Clear();
                waiting.ForEach(_waitingMainSequences.Enqueue);
            }
            foreach (var playback in _playbacks.Where(p => playbackId == -1 || p.Id == playbackId).ToList())
            {
                playback.Abort();
                _playbacks.Remove(playback);
            }
            // If the aborted playback was the playing main sequence, the next waiting one starts
            // right away.
            StartWaitingMainSequence();
            PublishChanges();
        }

        // Skips the running actions (a speech ends its text early).
        public void Skip()
        {
            foreach (var playback in _playbacks.ToList())
            {
                playback.Skip();
            }
        }

        public void Update(float dt)
        {
            // A copy is iterated, so changes to _playbacks while a playback updates don't break
            // the loop.
            foreach (var playback in _playbacks.ToList())
            {
                playback.Update(dt);
            }
            // Finished playbacks are removed only after all have updated. Then the queue may start
            // its next main sequence.
            _playbacks.RemoveAll(p => p.Done);
            StartWaitingMainSequence();
            PublishChanges();
        }

        private void StartWaitingMainSequence()
        {
            // At most one waiting main sequence starts per call, and it starts with no
            // interruptibility check.
            if (PlayingMainSequence == null && _waitingMainSequences.Count > 0)
            {
                _playbacks.Add(_waitingMainSequences.Dequeue());
            }
        }

        private void PublishChanges()
        {
            var active = IsActive;
            var blocking = IsBlocking;
            if (active != _active)
            {
                _active = active;
                _bus.Publish(new ActionSequencePlayerActiveChangedMessage(this, active));
            }
            if (blocking != _blocking)
            {
                _blocking = blocking;
                _bus.Publish(new ActionSequencePlayerBlockingChangedMessage(this, blocking));
            }
        }

        // Creates the action the data's "type" names (Place: PlaceAction, or UnityPlaceAction where the game has it)
        // and sets its public fields and properties from the other attributes.
        private static SeqAction CreateAction(IDictionary<string, string> data, string sequenceId, int index)
        {
            string typeName;
            // A missing "type" leaves typeName null. GetActionType then returns null, so the
            // action is logged and dropped.
            data.TryGetValue("type", out typeName);
            var type = GetActionType(typeName);
            if (type == null)
            {
                Logger.Log("Sequence '" + sequenceId + "': unknown action type '" + typeName + "'");
                return null;
            }
            // The action type needs a public parameterless constructor.
            var action = (SeqAction)Activator.CreateInstance(type);
            action.Id = sequenceId + "#" + index;
            foreach (var attribute in data.Where(a => a.Key != "type"))
            {
                SetValue(action, attribute.Key, attribute.Value, sequenceId);
            }
            return action;
        }

        private static void SetValue(SeqAction action, string name, string value, string sequenceId)
        {
            // Names match case-insensitively, so an attribute "text" reaches a member named Text.
            var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            try
            {
                var property = action.GetType().GetProperty(name, flags);
                // A property wins over a field of the same name. The field is looked up only when
                // no property exists.
                var field = property == null ? action.GetType().GetField(name, flags) : null;
                // A property without a public setter is reported as missing, because no field
                // lookup happened for it.
                if ((property == null || property.GetSetMethod() == null) && field == null)
                {
                    Logger.Log("Sequence '" + sequenceId + "': action " + action.Type + " has no value '" + name + "'");
                }
                else if (property != null)
                {
                    property.SetValue(action, ConvertValue(value, property.PropertyType), null);
                }
                else
                {
                    field.SetValue(action, ConvertValue(value, field.FieldType));
                }
            }
            catch (Exception e)
            {
                // A failed conversion or set is logged, and the remaining attributes are still
                // applied.
                Logger.Log("Sequence '" + sequenceId + "': action " + action.Type + " can't take '" + value + "' as " + name + ": " + e.Message);
            }
        }

        private static object ConvertValue(string value, Type type)
        {
            if (type == typeof(string))
            {
                return value;
            }
            if (type.IsEnum)
            {
                // Enum names parse case-insensitively.
                return Enum.Parse(type, value, true);
            }
            if (typeof(AssetRef).IsAssignableFrom(type))
            {
                // AssetRef types are built by their constructor that takes the raw string.
                return Activator.CreateInstance(type, value);
            }
            // Invariant culture makes "1.5" parse as one and a half on any system locale.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static Type GetActionType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            lock (_actionTypes)
            {
                Type type;
                if (!_actionTypes.TryGetValue(typeName, out type))
                {
                    // "Place" and "PlaceAction" both look for PlaceAction, but each is cached
                    // under the name as written.
                    type = FindActionType(typeName.EndsWith("Action") ? typeName : typeName + "Action");
                    _actionTypes[typeName] = type;
                }
                return type;
            }
        }

        private static Type FindActionType(string className)
        {
            // Scans every loaded assembly, but only on a cache miss.
            var types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(GetTypes).Where(t => typeof(SeqAction).IsAssignableFrom(t)).ToList();
            // Prefers the class in SeqAction's own namespace, then any class of that name.
            var baseType = types.FirstOrDefault(t => t.Name == className && t.Namespace == typeof(SeqAction).Namespace)
                ?? types.FirstOrDefault(t => t.Name == className);
            if (baseType == null)
            {
                return null;
            }
            var gameType = types.FirstOrDefault(t => t.Name == "Unity" + className && !t.IsAbstract && t.IsSubclassOf(baseType));
            // An abstract base class resolves only through a concrete game subclass; otherwise the
            // result is null.
            return gameType ?? (baseType.IsAbstract ? null : baseType);
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // When some types fail to load, the ones that did load are still searched.
                return e.Types.Where(t => t != null);
            }
        }
    }
}
