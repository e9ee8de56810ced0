/*
 * Shows the dialog system's current topic choices as an on-screen list of up to four entries, each
 * bound to its own choice button, and passes the picked entry's command back to the dialog system.
 * ShowOptions clears the old list and rebuilds it through FillInteractionList, which places each
 * option in a slot from 0 to 3 and registers its input action with the dialog interaction input.
 * OnDialogAction reacts when that input is released, selects the option, then clears the list so
 * no second choice can be made. Message handlers refresh the widgets when the controller or input
 * type changes and clear the list when the dialog system reports it is inactive.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.Audio;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Views;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.GameCoreLib.Assets.Components;
using UnityEngine;
using Object = System.Object;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class DialogViewModel : MonoBehaviour, IDialogView
    {
        /// <summary>
        /// Number of answer slots, one per choice button that GetInputAction maps from slot 0 to
        /// slot 3.
        /// </summary>
        private const int MAX_OPTIONS = 4;
        public InteractionList InteractionList;
        private IDialogSystem _dialogSystem;
        private List<IDialogTopicComponent> _currentOptions = new List<IDialogTopicComponent>();
        private IIngameInputManager _ingameInput;
        /// <summary>
        /// Scratch buffers used only inside FillInteractionList and emptied at its end; the sorted
        /// dictionary yields slots in ascending key order, so list elements are added slot by slot.
        /// </summary>
        private SortedDictionary<int, ITextComponent> _sortedOptions = new SortedDictionary<int, ITextComponent>();
        private Queue<ITextComponent> _unsortedOptions = new Queue<ITextComponent>();
        private IMenuStateMachine _menuStateMachine;

        public DialogViewModel()
        {
        }

        private void Start()
        {
            _dialogSystem = ServiceLocator.GetService<IDialogSystem>();
            _ingameInput = ServiceLocator.GetService<IIngameInputManager>();
            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();

            // Makes this component available to other code as the dialog view.
            ServiceLocator.Instance.RegisterInstance<IDialogView>(null, this);
            ServiceLocator.GetService<IMessageBus>().Subscribe<DialogSystemActiveChagedMessage>(OnDialogSystemActiveChanged);
            ServiceLocator.GetService<IMessageBus>().Subscribe<RewiredControllerChangedMessage>(OnControllerChanged);
            ServiceLocator.GetService<IMessageBus>().Subscribe<InputTypeChangedMessage>(OnInputTypeChanged);
        }

        private void OnDestroy()
        {
            // Drops every message subscription this instance made in Start, so the bus keeps no
            // handlers for a destroyed component.
            ServiceLocator.GetService<IMessageBus>().UnsubscribeAll(this);
        }

        private void Update()
        {
            // The state machine is only resolved in Start, so frames before that are skipped.
            if (_menuStateMachine == null)
                return;

            // The list is hidden whenever the menu state is anything other than "Ingame", for
            // example while a menu is open on top of the game.
            InteractionList.gameObject.SetActive(_menuStateMachine.CurrentStateId == "Ingame");
        }

        private void OnControllerChanged(RewiredControllerChangedMessage obj)
        {
            InteractionList.UpdateWidgets();
        }

        private void OnInputTypeChanged(InputTypeChangedMessage obj)
        {
            InteractionList.UpdateWidgets();
        }

        private void OnDialogSystemActiveChanged(DialogSystemActiveChagedMessage obj)
        {
            if (!obj.Active)
            {
                ClearInteractionList();
            }
        }

        public void ShowOptions(IEnumerable<IDialogTopicComponent> options)
        {
            // Old elements and their input bindings must be removed first, or the previous topics'
            // actions would stay registered next to the new ones.
            ClearInteractionList();
            _currentOptions = new List<IDialogTopicComponent>(options);
            FillInteractionList(_currentOptions);
        }

        public void SetDialogAlignment(DialogOptionAlignment alignment)
        {
            // The pivot is given as (x, y), with 0 meaning left or bottom and 1 meaning right or
            // top; an alignment not listed leaves the pivot as it was.
            switch (alignment)
            {
                case DialogOptionAlignment.Bottom:
                    InteractionList.SetPivot(0.5f, 0f);
                    break;
                case DialogOptionAlignment.BottomLeft:
                    InteractionList.SetPivot(0f, 0f);
                    break;
                case DialogOptionAlignment.BottomRight:
                    InteractionList.SetPivot(1f, 0f);
                    break;
                case DialogOptionAlignment.Center:
                    InteractionList.SetPivot(0.5f, 0.5f);
                    break;
                case DialogOptionAlignment.CenterLeft:
                    InteractionList.SetPivot(0f, 0.5f);
                    break;
                case DialogOptionAlignment.CenterRight:
                    InteractionList.SetPivot(1f, 0.5f);
                    break;
                case DialogOptionAlignment.Top:
                    InteractionList.SetPivot(0.5f, 1f);
                    break;
                case DialogOptionAlignment.TopLeft:
                    InteractionList.SetPivot(0f, 1f);
                    break;
                case DialogOptionAlignment.TopRight:
                    InteractionList.SetPivot(1f, 1f);
                    break;
            }
        }

        public void SetDialogPosition(float posX, float posY)
        {
            InteractionList.SetAnchor(posX, posY);
        }

        private void ClearInteractionList()
        {
            // Iterates a copy, because each removal changes InteractionList.Elements; every
            // binding is unregistered with the same action, handler and button it was registered
            // with.
            foreach (var element in new List<InteractionListElement>(InteractionList.Elements))
            {
                _ingameInput.DialogInteraction.UnregisterAction(element.Action, OnDialogAction, element.Widget.MouseControlButton);
                InteractionList.RemoveInteractionListElement(element.Action, element.Command, element.LocaKey);
            }
        }

        private void FillInteractionList(List<IDialogTopicComponent> currentOptions)
        {
            _sortedOptions.Clear();
            _unsortedOptions.Clear();
            
            // Options with index -1, or with an index already taken, wait in the queue in their
            // input order; for example indexes [2, -1, 2, 0] give sorted {0, 2} and a queue
            // holding the second and third options.
            foreach (var option in currentOptions)
            {       
                var sortIndex = option.Index;
                if (sortIndex == -1 || _sortedOptions.ContainsKey(sortIndex))
                {
                    _unsortedOptions.Enqueue(option.CurrentText.Component);
                }
                else
                {
                    _sortedOptions.Add(sortIndex, option.CurrentText.Component);
                }
            }
            
            // Empty slots from 0 to 3 are filled from the queue in order; in the example above
            // slot 1 takes the second option and slot 3 the third, and any queued options left
            // over once the slots are full are not shown.
            for (int slotIndex = 0; slotIndex < MAX_OPTIONS; slotIndex++)
            {
                if (!_sortedOptions.ContainsKey(slotIndex) && _unsortedOptions.Any())
                {
                    _sortedOptions.Add(slotIndex, _unsortedOptions.Dequeue());
                }
            }
            
            // Each slot's key picks its button through GetInputAction; a fixed index above 3
            // yields InputAction.None and an error log.
            foreach (var option in _sortedOptions)
            {
                var element = InteractionList.AddInteractionListElement(
                    _ingameInput.DialogInteraction,
                    GetInputAction(option.Key),
                    option.Value.Owner.Id,
                    option.Value.Content
                );
                _ingameInput.DialogInteraction.RegisterAction(element.Action, OnDialogAction, element.Widget.MouseControlButton);
            }         
            
            _sortedOptions.Clear();
            _unsortedOptions.Clear();
        }

        /// <summary>
        /// Acts only on release; Elements is copied to an array because a match leads to the list
        /// being emptied.
        /// </summary>
        private bool OnDialogAction(InputAction action, InputState state, bool handled)
        {
            bool validActionDid = false;
            if (state == InputState.Released)
            {
                foreach (var option in InteractionList.Elements.ToArray())
                {
                    if (option.Action == action)
                    {
                        validActionDid = true;
                        ServiceLocator.GetService<ISoundManager>().PlayUISound(UISoundType.ClickDefault);
                        // The element's Command is what the dialog system receives as the chosen
                        // option.
                        _dialogSystem.SelectOption(option.Command);
                        handled = true;
                        break;
                    }
                }
            }

            // Clearing only after a match keeps the options on screen for unrelated or non-release
            // input.
            if (validActionDid) { 
                ClearInteractionList();
            }

            return handled;
        }

        /// <summary>
        /// Maps a slot to its choice button: 0 to ChoiceA, 1 to ChoiceX, 2 to ChoiceY and 3 to
        /// ChoiceB.
        /// </summary>
        private static InputAction GetInputAction(int index)
        {
            switch (index)
            {
                case 0:
                    return InputAction.ChoiceA;
                case 1:
                    return InputAction.ChoiceX;
                case 2:
                    return InputAction.ChoiceY;
                case 3:
                    return InputAction.ChoiceB;
                default:
                    Debug.LogError("cannot get input action from index " + index);
                    return InputAction.None;
            }
        }
    }
}
