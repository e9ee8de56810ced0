/*
 * Keeps one InteractionPoint UI element for each of the picking provider's candidates. For the
 * focused object it fills the InteractionList with up to four choices, each bound to an input
 * action registered on the input layer. Each Update runs in a fixed order: first the points are
 * synced, then the focus is handled, then the list widgets are refreshed. When the view is
 * Blocked, or a bus message forbids interaction, all points are removed and the focus is treated
 * as null. The list is also rebuilt when the focused object's interaction modes differ from those
 * recorded the last time the list was filled.
 */
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.GameCoreLib;
using UnityEngine;
using GalsaNia.GameCoreLib.Assets.Components;
using System.Linq;
using System;
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Picking
{
    public abstract class AbstractPickingView
    {
        public InteractionList InteractionList;
        private IInputLayer _inputLayer;
        private InputActionHandler _handler;
        /// <summary>
        /// The object whose list and highlight are currently shown; UpdateFocus compares it with
        /// the provider's focus each frame.
        /// </summary>
        private SceneObjectIdentifier _lastFocus;

        public Transform InteractionPointParent;
        public GameObject InteractionPointPrefab;
        private IMessageBus _bus;

        public bool Blocked;
        protected abstract AbstractPickingProvider PickingProvider { get; }
        /// <summary>
        /// Number of slots that unindexed modes can fill, matching the four cases in
        /// GetInputAction.
        /// </summary>
        private const int MAX_INTERACTIONS = 4;

        protected abstract void InitInteractionPoint(InteractionPoint point);
        protected abstract void InitInteractionList(SceneObjectIdentifier focus);
        /// <summary>
        /// After each UpdateInteractionPoints call, the keys match exactly the set that was passed
        /// in.
        /// </summary>
        protected Dictionary<SceneObjectIdentifier, InteractionPoint> _interactionPoints = new Dictionary<SceneObjectIdentifier, InteractionPoint>();
        private bool _userInputAllowed = true;

        public AbstractPickingView(IInputLayer inputLayer, InputActionHandler handler)
        {
            _bus = ServiceLocator.GetService<IMessageBus>();
            // The handler keeps _userInputAllowed current; the constructor reads the starting
            // value from IGameControl.
            _bus.Subscribe<InteractionBlockChangedMessage>(OnInteractionBlockChanged);
            _inputLayer = inputLayer;
            _handler = handler;
            _userInputAllowed = ServiceLocator.GetService<IGameControl>().MayInteract();
        }

        private void OnInteractionBlockChanged(InteractionBlockChangedMessage obj)
        {
            _userInputAllowed = obj.MayInteract();
        }

        /// <summary>
        /// Scratch set reused by UpdateInteractionPoints so that no new set is allocated per frame.
        /// </summary>
        HashSet<SceneObjectIdentifier> _tmpToAdd = new HashSet<SceneObjectIdentifier>();
        HashSet<SceneObjectIdentifier> _noInteractions = new HashSet<SceneObjectIdentifier>();// remove all interaction points if HUD is blocked
        /// <summary>
        /// Works as a set difference. The candidates are copied, and each existing key is struck
        /// from the copy. Existing keys not found in the copy are destroyed, and whatever is left
        /// in the copy gets a new point. For example, existing {A, B} with candidates {B, C}
        /// destroys A, keeps B and creates C.
        /// </summary>
        public void UpdateInteractionPoints(HashSet<SceneObjectIdentifier> candidates)
        {
            _tmpToAdd.Clear();
            foreach (var candidate in candidates)
            {
                _tmpToAdd.Add(candidate);
            }

            // The loop removes entries from the dictionary, so it iterates over an array snapshot;
            // enumerating the dictionary while changing it would throw.
            foreach (var kv in _interactionPoints.ToArray())
            {
                var keep = _tmpToAdd.Remove(kv.Key);
                if (!keep)
                {
                    DestroyInteractionPoint(kv.Value);
                    _interactionPoints.Remove(kv.Key);
                }
            }

            foreach (var add in _tmpToAdd)
            {
                var point = CreateInteractionPoint(add);
                _interactionPoints.Add(add, point);
            }
        }

        protected virtual void DestroyInteractionPoint(InteractionPoint point)
        {
            // Destroys the whole instantiated element, not just the InteractionPoint component,
            // which may sit on a child.
            UnityEngine.Object.Destroy(point.Root);
        }

        public InteractionPoint CreateInteractionPoint(SceneObjectIdentifier sceneObject)
        {
            var pointGo = UserInterfaceManager.InstantiateUIElement(InteractionPointPrefab, InteractionPointParent);

            // The component is searched in children because the prefab root need not carry it.
            var point = pointGo.GetComponentInChildren<InteractionPoint>();
            point.name = sceneObject.name;
            point.SceneObject = sceneObject;
            // The subclass hook runs after SceneObject is assigned, so it can read it.
            InitInteractionPoint(point);
            return point;
        }

        /// <summary>
        /// True when the view is blocked locally or the last bus message forbids interaction.
        /// </summary>
        bool Hidden { get { return Blocked || !_userInputAllowed; } }

        public void Update(float deltaTime)
        {
            if (!Hidden)
            {
                // With no provider the existing points are left as they are, not cleared.
                if (PickingProvider != null)
                {
                    UpdateInteractionPoints(PickingProvider.Candidates);
                }
            } else {
                UpdateInteractionPoints(_noInteractions);
            }

            // UpdateFocus indexes _interactionPoints by the new focus, so the points must already
            // be synced for this frame.
            UpdateFocus();
            UpdateInteractionList();
        }

        List<string> lastInteractions = new List<string>();

        /// <summary>
        /// Compares, in order, the modes recorded when the list was last filled with the focus's
        /// current modes, so a reordering also counts as a change. With no focus or no interaction
        /// component, it reports a change only if some modes were still recorded.
        /// </summary>
        private bool FocusInteractionsChanged()
        {
            var changed = false;

            if (PickingProvider != null && PickingProvider.Focus != null)
            {
                var interactionComponent = PickingProvider.Focus.LogicAsset.GetComponent<IInteractionComponent>();
                if (interactionComponent != null)
                {
                    if (!lastInteractions.SequenceEqual(interactionComponent.GetInteractionModes()))
                    {
                        changed = true;
                    }
                }
                else if (lastInteractions.Count > 0)
                {
                    changed = true;
                }
            }
            else if (lastInteractions.Count > 0)
                changed = true;

            return changed;
        }

        private bool UpdateFocus()
        {
            if (PickingProvider == null)
                return false;

            // Being hidden forces a null focus, which closes the list and clears the highlight.
            var newFocus = !Hidden ? PickingProvider.Focus : null;
            if (_lastFocus != newFocus || FocusInteractionsChanged())
            {
                //remove old stuff
                if (InteractionList.Elements.Count > 0)
                {
                    // The old entries' actions are unregistered here, before the new focus
                    // registers its own.
                    InteractionList.RemoveAnchor();
                    ClearInteractionList();
                }
                // The old focus's point may already have been destroyed by this frame's sync,
                // hence the key check.
                if (_lastFocus != null && _interactionPoints.ContainsKey(_lastFocus))
                {
                    _interactionPoints[_lastFocus].SetFocus(false);
                }

                _lastFocus = newFocus;
                if (_lastFocus != null)
                {
                    //create new stuff
                    InitInteractionList(_lastFocus);
                    FillInteractionList(_lastFocus);
                    // Relies on the focus being one of the provider's candidates, which were just
                    // turned into points; otherwise the indexer throws KeyNotFoundException.
                    _interactionPoints[_lastFocus].SetFocus(true);

                    // The anchors are refreshed after the list is filled so that its new size is
                    // taken into account.
                    UpdateAnchors();
                    InteractionList.gameObject.SetActive(true);
                }
                else
                {
                    InteractionList.gameObject.SetActive(false);
                    UpdateAnchors();
                }
                return true;
            }
            return false;
        }

        public void UpdateAnchors()
        {
            InteractionList.UpdateAnchor();

            foreach (var interactionPointBehaviour in _interactionPoints.Values)
            {
                interactionPointBehaviour.UpdateAnchor();
            }
        }

        private void ClearInteractionList()
        {
            // Emptying the record makes FocusInteractionsChanged report no change while nothing is
            // focused.
            lastInteractions.Clear();
            // The loop runs over a copy because removing an element changes
            // InteractionList.Elements.
            foreach (var e in new List<InteractionListElement>(InteractionList.Elements))
            {
                _inputLayer.UnregisterAction(e.Action, _handler, e.Widget.MouseControlButton, e.RememberTimePressed);
                InteractionList.RemoveInteractionListElement(e.Action, e.Command, e.LocaKey);
            }
        }

        Queue<string> _unsortedInteractions = new Queue<string>();
        Dictionary<int, string> _sortedInteractions = new Dictionary<int, string>();
        /// <summary>
        /// A mode with a valid, unused index goes to that slot; a mode with index -1 or an index
        /// already taken is queued. Queued modes then fill the empty slots 0–3 in order. Example:
        /// Look(1), Use(-1), Talk(1) gives {1:Look}, then Use goes to slot 0 and Talk to slot 2.
        /// </summary>
        private void SortInteractions(IInteractionComponent interactionComponent, ref Dictionary<int, string> sortedInteractions)
        {
            sortedInteractions.Clear();
            _unsortedInteractions.Clear();
            foreach (var mode in interactionComponent.GetInteractionModes())
            {
                var index = interactionComponent.GetInteractionIndex(mode);
                if (index == -1 || sortedInteractions.ContainsKey(index))
                {
                    _unsortedInteractions.Enqueue(mode);
                }
                else
                {
                    sortedInteractions.Add(index, mode);
                }
            }

            for (int i = 0; i < MAX_INTERACTIONS; i++)
            {
                if (!sortedInteractions.ContainsKey(i) && _unsortedInteractions.Any())
                {
                    sortedInteractions.Add(i, _unsortedInteractions.Dequeue());
                }
            }
            // Queued modes left over once all four slots are checked are dropped and never shown.
            _unsortedInteractions.Clear();
        }

        private void FillInteractionList(SceneObjectIdentifier Focus)
        {
            var interactionComponent = Focus.LogicAsset.GetComponent<IInteractionComponent>();

            SortInteractions(interactionComponent, ref _sortedInteractions);

            lastInteractions.Clear();
            foreach (var item in _sortedInteractions)
            {
                var mode = item.Value;
                var textAssetRef = interactionComponent.GetInteractionText(mode);
                // The text asset's content is used as the label; the raw mode string is used when
                // there is no asset or component.
                var element = InteractionList.AddInteractionListElement(_inputLayer, GetInputAction(item.Key), mode, textAssetRef != null && textAssetRef.Component != null ? textAssetRef.Component.Content : mode, interactionComponent.GetInteractionDuration(mode));
                _inputLayer.RegisterAction(element.Action, _handler, element.Widget.MouseControlButton, element.RememberTimePressed);
            }
            // The unsorted mode list is recorded because FocusInteractionsChanged compares against
            // GetInteractionModes in its original order.
            lastInteractions.AddRange(interactionComponent.GetInteractionModes());
        }

        private void UpdateInteractionList()
        {
            InteractionList.UpdateWidgets();
        }

        /// <summary>
        /// Maps a slot index to its choice action. Any index outside 0–3, such as an index of 4 or
        /// more taken straight from a component, is logged and mapped to None.
        /// </summary>
        public static InputAction GetInputAction(int index)
        {
            switch (index)
            {
                case 0: return global::GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputAction.ChoiceA;
                case 1: return global::GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputAction.ChoiceX;
                case 2: return global::GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputAction.ChoiceY;
                case 3: return global::GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputAction.ChoiceB;
                default: Debug.LogError("cannot get input action from index "+index); return global::GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputAction.None;
            }
        }
    }
}
