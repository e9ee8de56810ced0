/*
 * Update drives the playback: it advances Time, updates the running actions, drops those that are
 * done, then calls Advance. Advance keeps starting triggers until an action is still running or a
 * trigger has to wait. Every action hook goes through Call, so an action that throws is logged and
 * removed rather than stopping the sequence. Skip and Abort come from outside; Abort ends the
 * playback at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib.Sequence.Actions;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.GameCoreLib.Sequence
{
    // One playing sequence. Its actions play in triggers: a trigger is one action, or the consecutive actions of one
    // SyncGroup. A trigger's actions are prepared, start together once each may, and the next trigger starts when
    // all of them are done. The sequence is done after its last trigger.
    public class SequencePlayback
    {
        /// <summary>
        /// Built once in the constructor; each inner list is one trigger, in action order.
        /// </summary>
        private readonly List<List<SeqAction>> _triggers;
        /// <summary>
        /// _active holds started actions that are not yet done; _pending holds the current
        /// trigger's prepared actions, waiting until all of them may activate.
        /// </summary>
        private readonly List<SeqAction> _active = new List<SeqAction>();
        private readonly List<SeqAction> _pending = new List<SeqAction>();
        private int _nextTrigger;
        /// <summary>
        /// Stays -1 while no trigger is current: before the first one, after the last, and after an
        /// abort.
        /// </summary>
        private int _currentTrigger = -1;
        private bool _started;

        internal SequencePlayback(int id, ISequenceComponent sequence, bool isMain, IEnumerable<SeqAction> actions, int trigger)
        {
            Id = id;
            Sequence = sequence;
            IsMain = isMain;
            IsBlocking = sequence.Blocking;
            IsInteruptible = sequence.Interuptible;
            _triggers = GroupTriggers(actions);
            // A negative trigger starts from the first. A value at or past the end leaves nothing
            // to play, so the first Update marks the playback done.
            _nextTrigger = Math.Max(0, trigger);
        }

        public int Id { get; private set; }

        public ISequenceComponent Sequence { get; private set; }

        public bool IsMain { get; private set; }

        public bool IsBlocking { get; private set; }

        public bool IsInteruptible { get; private set; }

        // seconds since the sequence began to play
        public float Time { get; private set; }

        public bool Done { get; private set; }

        public IEnumerable<SeqAction> ActiveActions
        {
            // Returns copies, so callers can enumerate them while the playback changes its lists.
            get { return _active.ToList(); }
        }

        public IEnumerable<SeqAction> PendingAction
        {
            get { return _pending.ToList(); }
        }

        public IEnumerable<int> ActiveTrigger
        {
            get { return _currentTrigger < 0 ? new int[0] : new[] { _currentTrigger }; }
        }

        internal void Update(float dt)
        {
            if (Done)
            {
                return;
            }
            // The first Update only sets _started and starts the first trigger. Time and action
            // updates begin on the next Update, so an action's first Update always comes a frame
            // after its Start.
            if (_started)
            {
                Time += dt;
                // Iterates a copy because Call may remove a failing action from _active. The Done
                // check stops the loop if the playback was aborted during an action's call.
                foreach (var action in _active.ToList())
                {
                    if (!action.Done)
                    {
                        Call(action, () => action.Update(dt), "Update");
                    }
                    if (Done)
                    {
                        return;
                    }
                }
                // Finished actions leave here; Advance starts the next trigger only once none
                // remain.
                _active.RemoveAll(a => a.Done);
            }
            _started = true;
            Advance();
        }

        internal void Skip()
        {
            // Only forwards the request; actions still end through their own Done.
            foreach (var action in _active.Where(a => !a.Done).ToList())
            {
                Call(action, action.Skip, "Skip");
            }
        }

        // Aborts the running actions; those prepared but not started are dropped.
        internal void Abort()
        {
            if (Done)
            {
                return;
            }
            // Done is set before the actions' Abort runs, so a nested Abort or Update call returns
            // at once.
            Done = true;
            _currentTrigger = -1;
            var active = _active.ToList();
            _active.Clear();
            _pending.Clear();
            foreach (var action in active.Where(a => !a.Done))
            {
                Call(action, action.Abort, "Abort");
            }
        }

        private void Advance()
        {
            // Loops so that a trigger whose actions all finish in Start is followed by the next
            // one in the same call. For example, three instant single-action triggers all finish
            // in one Update.
            while (!Done && _active.Count == 0)
            {
                if (_pending.Count == 0)
                {
                    if (_nextTrigger >= _triggers.Count)
                    {
                        _currentTrigger = -1;
                        Done = true;
                        return;
                    }
                    _currentTrigger = _nextTrigger++;
                    _pending.AddRange(_triggers[_currentTrigger]);
                    // PrepareActivation runs once per trigger, when the trigger becomes current,
                    // even if starting then waits several frames.
                    foreach (var action in _pending.ToList())
                    {
                        Call(action, action.PrepareActivation, "PrepareActivation");
                    }
                }
                // Every pending action must allow starting. If one refuses, the trigger waits and
                // is asked again on the next Update, without being prepared again.
                if (!_pending.All(MayActivate))
                {
                    return;
                }
                var starting = _pending.ToList();
                _pending.Clear();
                // An action already done before its start is not started; MayActivate also counts
                // it as ready.
                foreach (var action in starting.Where(a => !a.Done))
                {
                    _active.Add(action);
                    Call(action, () => action.Begin(this), "Start");
                    if (Done)
                    {
                        return;
                    }
                }
                _active.RemoveAll(a => a.Done);
            }
        }

        private bool MayActivate(SeqAction action)
        {
            try
            {
                return action.Done || action.MayActivate();
            }
            catch (Exception e)
            {
                Logger.Log(Describe(action) + " failed in MayActivate: " + e);
                // A MayActivate that throws counts as ready, so it can't hold its trigger back
                // forever.
                return true;
            }
        }

        // A failing action is dropped, so that it can't hold up its sequence.
        private void Call(SeqAction action, Action call, string what)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Logger.Log(Describe(action) + " failed in " + what + ": " + e);
                // Removing the action from both lists covers failures while it is prepared and
                // while it runs; its Done flag is left as it was.
                _active.Remove(action);
                _pending.Remove(action);
            }
        }

        private string Describe(SeqAction action)
        {
            return "Action " + action.Type + " (" + action.Id + ") of sequence '" + Sequence.GetAssetId() + "'";
        }

        private static List<List<SeqAction>> GroupTriggers(IEnumerable<SeqAction> actions)
        {
            var triggers = new List<List<SeqAction>>();
            string group = null;
            foreach (var action in actions)
            {
                // A new trigger begins with the first action, with any action that has no
                // SyncGroup, and with any change of group. For example, groups A, A, none, B, B, A
                // give the triggers [A,A], [none], [B,B] and [A].
                if (triggers.Count == 0 || string.IsNullOrEmpty(action.SyncGroup) || action.SyncGroup != group)
                {
                    triggers.Add(new List<SeqAction>());
                }
                triggers[triggers.Count - 1].Add(action);
                group = action.SyncGroup;
            }
            return triggers;
        }

        public override string ToString()
        {
            return Sequence.GetAssetId() + " (" + Id + (IsMain ? ", main" : string.Empty) + ")";
        }
    }
}
