/*
 * Keeps the game's runtime state for the rest of the core: the current contexts, the player's
 * character, a list of interaction blocks and the played time, changed through jobs from the job
 * system. Requests to change contexts or the character gather in one pending ContextChangeJob,
 * which blocks every operation from its creation until it completes and then applies its work in
 * phase order. StartGame waits for any stop in progress, resets the pool from the snapshot and
 * then sends the snapshot's contexts and character through that same pending change. Block changes
 * from callers, context changes or the sequence player are published only when the combined set
 * differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.GameCoreLib.GameComponents
{
    // Runs the game: the current context of each layer, the character the player controls, interaction and what
    // blocks it, starting from a snapshot and stopping. Changes run as jobs. A context change publishes
    // CurrentContextChanging (phase 100), sets the character (0x80) and publishes CurrentContextChanged (200);
    // a stop publishes GameStopping (0x10) and forgets the game (0xA0). Subclasses add their work to other phases.
    public class DefaultGameControl : IGameControl
    {
        /// <summary>
        /// Every flag together; a pending context change blocks all of them until it completes.
        /// </summary>
        private const BlockOperations AllOperations = BlockOperations.Mobility | BlockOperations.Interaction
            | BlockOperations.Character | BlockOperations.TransitionToContext | BlockOperations.ReplaceContext;

        // A blocking sequence leaves the player the menus and leaves logic free to replace contexts.
        private const BlockOperations SequenceBlockedOperations = BlockOperations.Mobility | BlockOperations.Interaction
            | BlockOperations.Character | BlockOperations.TransitionToContext;

        protected IJobSystem _jobs;
        /// <summary>
        /// The change still gathering requests; cleared when it completes unless a newer one has
        /// replaced it.
        /// </summary>
        protected ContextChangeJob _currentContextChange;

        private readonly IMessageBus _bus;
        private readonly AssetPool _pool;
        private readonly ActionSequencePlayer _sequencePlayer;
        /// <summary>
        /// At most one entry per layer, since applying a change replaces the layer's entry; read
        /// under lock and handed out as copies.
        /// </summary>
        private readonly List<IContextProvider> _contexts = new List<IContextProvider>();
        /// <summary>
        /// A list rather than one set of flags, so overlapping blocks keep counting; the blocked
        /// set is the OR of all entries.
        /// </summary>
        private readonly List<BlockOperations> _blocks = new List<BlockOperations>();
        /// <summary>
        /// The last set sent in InteractionBlockChangedMessage; it starts at None, so nothing is
        /// published until something becomes blocked.
        /// </summary>
        private BlockOperations _publishedBlocks;
        private IContextReciever _currentCharacter;
        private Job _startJob;
        private Job _stopJob;
        private bool _running;
        /// <summary>
        /// Taken from the snapshot, grown in OnUpdate once the start job is done, and reset to zero
        /// by a stop.
        /// </summary>
        private TimeSpan _playedTime;

        public DefaultGameControl(IMessageBus bus, IJobSystem jobs, AssetPool pool, ActionSequencePlayer sequencePlayer, IUpdateProvider updater)
        {
            _bus = bus;
            _jobs = jobs;
            _pool = pool;
            _sequencePlayer = sequencePlayer;
            // Sequence blocking is folded into BlockedOperations, so a change there must be
            // republished too.
            _bus.Subscribe<ActionSequencePlayerBlockingChangedMessage>(OnSequencePlayerBlockingChanged);
            // Without an updater the played time stays at the snapshot's value.
            if (updater != null)
            {
                updater.RegisterUpdate(OnUpdate, UpdateType.Default);
            }
        }

        public IEnumerable<IContextProvider> CurrentContexts
        {
            get
            {
                lock (_contexts)
                {
                    // A copy, so callers can enumerate it while a change job modifies the list.
                    return _contexts.ToList();
                }
            }
        }

        public IContextReciever CurrentCharacter
        {
            get { return _currentCharacter; }
        }

        // The items that the property "Inventory" of the current character lists (comma-separated asset ids).
        public IEnumerable<IInventoryAssetComponent> CurrentInventoryItems
        {
            get
            {
                // Read once into a local so a character change during the call doesn't switch
                // owners midway.
                var character = _currentCharacter;
                var ids = character == null ? null : character.Owner.Properties["Inventory"];
                if (string.IsNullOrEmpty(ids))
                {
                    return new List<IInventoryAssetComponent>();
                }
                // With "key, lamp" both trimmed ids are looked up, and ids that yield no inventory
                // component are dropped.
                return ids.Split(',')
                    .Select(id => _pool.GetComponentById<IInventoryAssetComponent>(id.Trim()))
                    .Where(item => item != null)
                    .ToList();
            }
        }

        public bool IsGameRunning
        {
            get { return _running; }
        }

        public virtual bool MaySave
        {
            // Saving needs a running game whose start job has finished and no operation blocked at
            // all.
            get { return _running && _startJob != null && _startJob.IsDone && MayInteract(); }
        }

        public virtual bool MayAutosave
        {
            get { return MaySave; }
        }

        public TimeSpan PlayedTime
        {
            get { return _playedTime; }
        }

        public string GameVersion { get; set; }

        public string CurrentCameraId
        {
            get
            {
                var cameras = ServiceLocator.GetService<ICameraManagerCore>();
                return cameras == null ? null : cameras.ActiveCameraId;
            }
        }

        public virtual bool IsKioskMode()
        {
            return false;
        }

        public IContextProvider GetContext(string layer)
        {
            lock (_contexts)
            {
                return _contexts.FirstOrDefault(c => c.Layer == layer);
            }
        }

        public bool IsRecieverInCurrentContexts(IContextReciever reciever)
        {
            // A null reciever gives false; otherwise it must be in the root context of every
            // current context, and with no current contexts the answer is true.
            return reciever != null && CurrentContexts.All(c => reciever.IsInRootContext(c.RootContext));
        }

        public bool MayInteract()
        {
            return BlockedOperations == BlockOperations.None;
        }

        public bool MayInteract(BlockOperations operations)
        {
            // With Interaction blocked, MayInteract(Mobility) is true and MayInteract(Mobility |
            // Interaction) is false.
            return (BlockedOperations & operations) == BlockOperations.None;
        }

        // Blocks the operations until as many unblocks of the same operations; blocks of others add up.
        public void BlockInteraction(BlockOperations operations)
        {
            lock (_blocks)
            {
                _blocks.Add(operations);
            }
            PublishBlockChange();
        }

        public void UnblockInteraction(BlockOperations operations)
        {
            lock (_blocks)
            {
                _blocks.Remove(operations);
            }
            PublishBlockChange();
        }

        // The player may go to a context of a layer when an active, enabled and passable connection leads there
        // from the current context of that layer.
        public bool MayTransitionToContext(IContextProvider context)
        {
            if (context == null)
            {
                return false;
            }
            var current = GetContext(context.Layer);
            if (current == null)
            {
                return false;
            }
            // Searches the connections of every active connection component, matching both ends by
            // asset id rather than by reference.
            return _pool.GetComponents<IContextConnectionComponent>(c => c.IsActive)
                .SelectMany(c => c.Connections)
                .Any(c => c.Enabled && c.Passable
                    && c.From != null && c.From.AssetId == current.GetAssetId()
                    && c.To != null && c.To.AssetId == context.GetAssetId());
        }

        public IAsyncOp TransitionToContext(IContextProvider context, string tag)
        {
            if (!MayTransitionToContext(context))
            {
                Logger.Log("No connection leads to the context '" + context.GetAssetId() + "'");
                // Returns null instead of a job, so callers must check the result.
                return null;
            }
            return SetCurrentContext(context, tag);
        }

        public bool CanExitChildContext()
        {
            // Needs TransitionToContext unblocked and a parent that a connection reaches from the
            // current context of its layer.
            return MayInteract(BlockOperations.TransitionToContext) && ParentToExitTo() != null;
        }

        public IAsyncOp ExitChildContext()
        {
            if (!CanExitChildContext())
            {
                return null;
            }
            // The empty tag leaves the pending change's tag as an earlier request set it.
            return SetCurrentContext(ParentToExitTo(), string.Empty);
        }

        public virtual void Interact(string mode, IInteractionComponent component)
        {
            var assetId = component.GetAssetId();
            // Published before the logic is checked, so listeners hear of the interaction even
            // when the asset has no logic.
            _bus.Publish(new AssetInteractedMessage(this, assetId, mode));
            var logic = component.Owner.Logic.Component;
            if (logic == null)
            {
                Logger.Log("'" + assetId + "' has no logic for the interaction '" + mode + "'");
                return;
            }
            // Mode "look" sends the event "interaction.look".
            logic.SendEvent("interaction." + mode, assetId);
        }

        public virtual IAsyncOp SetCurrentContext(IContextProvider context, string tag = "")
        {
            // Published when requested; the context itself changes later, when the job reaches
            // phase 100.
            _bus.Publish(new ContextChangeRequestedMessage(this, context.Layer, context.GetAssetId()));
            var job = GetPendingContextChange(tag);
            var current = GetContext(context.Layer);
            // A layer with no current context, or a context under a different root, marks the job
            // as a main change; later requests never clear that mark.
            if (current == null || GetRootContextId(current) != GetRootContextId(context))
            {
                job.IsMainContextChange = true;
            }
            // A second context for the same layer in one job replaces the first.
            job.AddContext(context);
            return job;
        }

        public virtual IAsyncOp SetCurrentCharacter(IContextReciever reciever, string tag, bool rebuild = false)
        {
            // Joins the pending change; the character is switched at phase 0x80, after the
            // contexts are applied.
            var job = GetPendingContextChange(tag);
            job.SetCharacter(reciever);
            return job;
        }

        public virtual void RebuildPrefab(ISceneRepresentationComponent representation)
        {
        }

        // Starts the snapshot's game after stopping a running one: the snapshot restores the assets, then its
        // contexts, character and camera become the current ones.
        public IAsyncOp StartGame(IGameSnapshot snapshot)
        {
            var job = _jobs.CreateJob<Job>("StartGame");
            _bus.Publish(new GameStartRequestedMessage(this, job));
            // A running game is stopped first; otherwise a stop still in progress is awaited as a
            // subjob at phase 0.
            var stop = _running ? (IJob)StopGame() : _stopJob;
            if (stop != null && !stop.IsDone)
            {
                job.AddSubJob(0, stop);
            }
            // Marked running at once, but played time and MaySave wait until this job is done.
            _running = true;
            _startJob = job;
            job.AddMainTask(10, () =>
            {
                // The pool is reset before the snapshot initializes, so the snapshot starts from a
                // fresh pool.
                _pool.Reset();
                snapshot.Initialize();
                _playedTime = snapshot.PlayedTime;
                _bus.Publish(new GameStartingMessage(this));
            });
            job.AddMainTask(20, () =>
            {
                // Every request joins the same pending change, so keeping the last returned op is
                // enough to wait for all of them.
                IAsyncOp change = null;
                foreach (var context in snapshot.CurrentContexts.Where(c => c != null))
                {
                    change = SetCurrentContext(context, snapshot.ContextTag);
                }
                var player = snapshot.ActivePlayer == null ? null : snapshot.ActivePlayer.Component;
                if (player != null)
                {
                    change = SetCurrentCharacter(player, snapshot.ContextTag);
                }
                if (change != null)
                {
                    // The change is awaited at phase 30, before the camera and activation at phase
                    // 40.
                    job.AddSubJob(30, (IJob)change);
                }
            });
            job.AddMainTask(40, () =>
            {
                var cameras = ServiceLocator.GetService<ICameraManagerCore>();
                // An empty camera id keeps whichever camera is active.
                if (cameras != null && !string.IsNullOrEmpty(snapshot.ActiveCameraId))
                {
                    cameras.ActiveCameraId = snapshot.ActiveCameraId;
                }
                snapshot.Activate();
            });
            return job;
        }

        public virtual IAsyncOp StopGame()
        {
            var job = _jobs.CreateJob<Job>("StopGame");
            // Cleared at once, so MaySave and played time stop before the stop job runs.
            _running = false;
            _stopJob = job;
            _bus.Publish(new GameStopRequestedMessage(this, job));
            job.AddMainTask(0x10, () =>
            {
                // A playing sequence is aborted before GameStoppingMessage, and the character is
                // cleared after it.
                if (_sequencePlayer != null)
                {
                    _sequencePlayer.AbortSequence(-1);
                }
                _bus.Publish(new GameStoppingMessage(this));
                ChangeCharacter(null);
            });
            // Contexts and blocks are dropped without per-layer change messages; the block change
            // is still published, and it is None unless the sequence player still blocks.
            job.AddMainTask(0xA0, () =>
            {
                lock (_contexts)
                {
                    _contexts.Clear();
                }
                lock (_blocks)
                {
                    _blocks.Clear();
                }
                _playedTime = TimeSpan.Zero;
                PublishBlockChange();
            });
            return job;
        }

        public virtual void SetAutosavePending()
        {
        }

        public virtual void GameOver(string cause = null)
        {
        }

        private BlockOperations BlockedOperations
        {
            get
            {
                var blocked = BlockOperations.None;
                lock (_blocks)
                {
                    foreach (var block in _blocks)
                    {
                        blocked |= block;
                    }
                }
                // A blocking sequence adds its set to the OR of the explicit blocks.
                if (_sequencePlayer != null && _sequencePlayer.IsBlocking)
                {
                    blocked |= SequenceBlockedOperations;
                }
                return blocked;
            }
        }

        private void PublishBlockChange()
        {
            var blocked = BlockedOperations;
            // Unchanged sets are not republished: a second Interaction block while one is held
            // sends nothing.
            if (blocked == _publishedBlocks)
            {
                return;
            }
            _publishedBlocks = blocked;
            _bus.Publish(new InteractionBlockChangedMessage(this, blocked));
        }

        private void OnSequencePlayerBlockingChanged(ActionSequencePlayerBlockingChangedMessage message)
        {
            PublishBlockChange();
        }

        private void OnUpdate(float deltaTime)
        {
            // Time counts only after the start job finishes, and stops counting once StopGame
            // runs.
            if (_running && _startJob != null && _startJob.IsDone)
            {
                _playedTime += TimeSpan.FromSeconds(deltaTime);
            }
        }

        // The change that requests join until it starts; interaction stays blocked until it is complete.
        private ContextChangeJob GetPendingContextChange(string tag)
        {
            var job = _currentContextChange;
            // A new job is created only when none is pending or the pending one has started or
            // finished; requests after it starts go to the next job.
            if (job == null || job.IsRunning || job.IsDone)
            {
                job = _jobs.CreateJob<ContextChangeJob>("ContextChange");
                var oldContextIds = new Dictionary<string, string>();
                // The dictionary, shared by phases 100 and 200, carries each layer's old context
                // id from applying to announcing.
                job.AddMainTask(100, () => ApplyContexts(job, oldContextIds));
                job.AddMainTask(0x80, () =>
                {
                    if (job.ChangesCharacter)
                    {
                        ChangeCharacter(job.Character);
                    }
                });
                job.AddMainTask(200, () => PublishContextsChanged(job, oldContextIds));
                // Clears the field only if no newer job replaced it, and lifts the block taken
                // below.
                job.OnComplete += () =>
                {
                    if (_currentContextChange == job)
                    {
                        _currentContextChange = null;
                    }
                    UnblockInteraction(AllOperations);
                };
                // Blocked once per job and unblocked once when it completes, keeping the entries
                // in _blocks balanced.
                BlockInteraction(AllOperations);
                _currentContextChange = job;
            }
            // The first non-empty tag wins; later tags are ignored.
            if (string.IsNullOrEmpty(job.Tag))
            {
                job.Tag = tag;
            }
            return job;
        }

        private void ApplyContexts(ContextChangeJob job, Dictionary<string, string> oldContextIds)
        {
            foreach (var context in job.Contexts)
            {
                var old = GetContext(context.Layer);
                oldContextIds[context.Layer] = old.GetAssetId();
                _bus.Publish(new CurrentContextChangingMessage(this, context.Layer, old.GetAssetId(), context.GetAssetId()));
                lock (_contexts)
                {
                    // Replaces the layer's old context in place, or appends when the layer had
                    // none.
                    var index = _contexts.IndexOf(old);
                    if (index < 0)
                    {
                        _contexts.Add(context);
                    }
                    else
                    {
                        _contexts[index] = context;
                    }
                }
            }
        }

        private void PublishContextsChanged(ContextChangeJob job, Dictionary<string, string> oldContextIds)
        {
            foreach (var context in job.Contexts)
            {
                string oldContextId;
                // A missing entry leaves the old id null.
                oldContextIds.TryGetValue(context.Layer, out oldContextId);
                _bus.Publish(new CurrentContextChangedMessage(this, context.Layer, oldContextId, context, job.Tag));
            }
        }

        private void ChangeCharacter(IContextReciever character)
        {
            var old = _currentCharacter;
            // Only a change from null to null is skipped; setting the same character again still
            // publishes.
            if (old == null && character == null)
            {
                return;
            }
            _currentCharacter = character;
            _bus.Publish(new PlayerCharacterChangedMessages(this, old, character));
        }

        // The parent of a current context that a connection leads back to.
        private IContextProvider ParentToExitTo()
        {
            // Takes the current contexts in list order and returns the first parent that a
            // connection reaches, or null.
            return CurrentContexts
                .Where(c => c.Parent != null && c.Parent.Component != null)
                .Select(c => c.Parent.Component)
                .FirstOrDefault(MayTransitionToContext);
        }

        private static string GetRootContextId(IContextProvider context)
        {
            // A context without a root counts as its own root, so two top-level contexts are
            // compared by their own ids.
            return context.RootContext == null ? context.GetAssetId() : context.RootContext.AssetId;
        }
    }
}
