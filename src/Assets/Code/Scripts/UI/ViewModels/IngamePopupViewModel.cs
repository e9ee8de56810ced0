/*
 * Shows short timed popups during play, keeping one reusable widget per popup type. It registers
 * itself as the IIngamePopupView service so that other screens can raise these popups. On each
 * frame in the Ingame menu state it updates the widgets, prunes expired ones, and switches its own
 * GameObject off once none is visible; ShowIngamePopup switches it back on. Entering the
 * LoadingScreen.BackToMain state destroys all widgets at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Widgets;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class IngamePopupViewModel : ViewModel, IIngamePopupView
    {
        public IngamePopupWidget IngamePopupPrefab;
        public Sprite ItemAddedSprite;
        public Sprite DiaryUpdatedSprite;
        public Sprite QuestlogUpdatedSprite;
        public Sprite PhotoPieceFoundSprite;
        /// <summary>
        /// New widgets are appended, so this list runs oldest to newest while the child order under
        /// IngamePopupParent runs the other way.
        /// </summary>
        public List<IngamePopupWidget> Widgets = new List<IngamePopupWidget>();

        public RectTransform IngamePopupParent;

        private IMenuStateMachine _menuStateMachine;

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            base.Initialize(interfaceManager);

            _menuStateMachine = ServiceLocator.GetService<IMenuStateMachine>();
            ServiceLocator.Instance.RegisterInstance<IIngamePopupView>(null, this);
        }

        private void UpdateWidgets()
        {
            bool anyVisible = false;
            // Walks backward so that RemoveAt keeps lower indices valid, and so that an expired
            // widget is destroyed only while no visible widget has yet been seen at a higher
            // index. For [A expired, B visible, C expired], C is destroyed, B is updated, and A is
            // kept and updated because B came before it in the walk.
            for (int i = Widgets.Count - 1; i >= 0; i--)
            {
                if (Widgets[i].CanBeDeleted())
                {
                    if (anyVisible)
                    {
                        Widgets[i].UpdateWidget(Time.deltaTime);
                    }
                    else
                    {
                        var widget = Widgets[i];
                        Widgets.RemoveAt(i);
                        Destroy(widget.gameObject);
                    }
                }
                else
                {
                    anyVisible = true;

                    Widgets[i].UpdateWidget(Time.deltaTime);
                }
            }

            // Reaching here means every widget was expired and removed, so the whole popup view is
            // switched off until the next ShowIngamePopup.
            if (!anyVisible)
            {
                gameObject.SetActive(false);
            }
        }

        private void RemoveAllWidgets()
        {
            for (int i = Widgets.Count - 1; i >= 0; i--)
            {
                var widget = Widgets[i];
                Widgets.RemoveAt(i);
                Destroy(widget.gameObject);
            }
        }

        private void Update()
        {
            // Guards frames that run before Initialize has resolved the state machine.
            if (_menuStateMachine == null)
                return;

            // In any other state the widgets are neither updated nor pruned, except that the
            // LoadingScreen.BackToMain state clears them all.
            if (_menuStateMachine.CurrentStateId == "Ingame")
            {
                UpdateWidgets();
            }
            else
            {
                if (_menuStateMachine.CurrentStateId == "LoadingScreen.BackToMain")
                {
                    RemoveAllWidgets();
                }
            }
        }

        public void ShowIngamePopup(IngamePopupType type, float time = 5)
        {
            // In kiosk mode diary and questlog popups are dropped entirely, including their sound.
            if (GameRoot.IsKioskMode())
            {
                if (type == IngamePopupType.DiaryUpdated || type == IngamePopupType.QuestlogUpdated)
                    return;
            }
            PlayIngamePopupSound(type);

            // A popup whose type already has a widget reuses it and calls ShowForTime on it again,
            // instead of adding a second one.
            var widget = GetOrCreateWidget(type);

            widget.ShowForTime(time);
            gameObject.SetActive(true);
        }

        private void PlayIngamePopupSound(IngamePopupType type)
        {
            switch (type)
            {
                case IngamePopupType.ItemAdded:
                    PlayUISound(UISoundType.ItemAdded);
                    break;

                case IngamePopupType.DiaryUpdated:
                    PlayUISound(UISoundType.DiaryUpdated);
                    break;

                case IngamePopupType.QuestlogUpdated:
                    PlayUISound(UISoundType.QuestlogUpdated);
                    break;

                case IngamePopupType.PhotoPieceFound:
                    PlayUISound(UISoundType.PhotoPieceFound);
                    break;
            }
        }

        private IngamePopupWidget GetOrCreateWidget(IngamePopupType type)
        {
            IngamePopupWidget widget = Widgets.FirstOrDefault(w => w.Type == type);

            if (widget == null)
            {
                widget = CreateWidget(type);    
            }

            // Sprite and text are reassigned on every show, not only on creation, so a reused
            // widget picks up the current localization. A type with no case here throws
            // NotImplementedException after its sound has already played.
            switch (type)
            {
                case IngamePopupType.ItemAdded:
                    widget.Sprite = ItemAddedSprite;
                    widget.Text = Localize("ui_popup_newitem", "Item added");
                    break;

                case IngamePopupType.PhotoPieceFound:
                    widget.Sprite = PhotoPieceFoundSprite;
                    widget.Text = Localize("ui_popup_foundphotopiece", "Photo pieces found");
                    break;

                case IngamePopupType.DiaryUpdated:
                    widget.Sprite = DiaryUpdatedSprite;
                    widget.Text = Localize("ui_popup_diaryupdated", "Diary updated");
                    break;

                case IngamePopupType.QuestlogUpdated:
                    widget.Sprite = QuestlogUpdatedSprite;
                    widget.Text = Localize("ui_popup_questlogupdated", "Questlog updated");
                    break;

                default:
                    throw new NotImplementedException();
            }

            return widget;
        }

        private IngamePopupWidget CreateWidget(IngamePopupType type)
        {
            var widget = Instantiate(IngamePopupPrefab);
            widget.Type = type;

            // Passing false to SetParent keeps the prefab's local layout values, and
            // SetAsFirstSibling puts the newest popup first in the parent's child order.
            widget.transform.SetParent(IngamePopupParent, false);
            widget.transform.SetAsFirstSibling();

            Widgets.Add(widget);

            return widget;
        }
    }
}
