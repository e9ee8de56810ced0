/*
 * Builds the settings screen by creating one widget for each registered config setting in the
 * audio, game and quality categories, and maps the cancel, reset and submit input actions onto the
 * shared config service. Initialize must run before InitializeAsync, because the widgets are
 * localized with the localization service cached by the base Initialize. Left and right presses on
 * release go to whichever setting widget holds the event-system selection. Every time the screen
 * finishes hiding it calls AbortSettings, so Revert runs on the config even after Save & Back.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.SettingWidgets;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels
{
    public class SettingsScreenViewModel : InputLayerViewModel
    {
        public Button AbortButton;

        public AbstractSettingWidget BoolPrefab;
        public Transform AudioSettingsContainer;
        public Text AudioSettingsLabel;
        public Button DefaultsButton;
        public Transform GameSettingsComtainer;
        public Text GameSettingsLabel;

        private IMenuStateMachine _menuStateMachine;

        public AbstractSettingWidget OptionsPrefab;
        public Transform QualitySettingsContainer;
        public Text QualitySettingsLabel;
        public Button SaveButton;

        public AbstractSettingWidget SliderPrefab;

        /// <summary>
        /// Null when nothing is selected or when the selected object has no setting widget, so
        /// callers must check before forwarding presses.
        /// </summary>
        private AbstractSettingWidget CurrentSelectedSettings
        {
            get
            {
                GameObject o = EventSystem.current.currentSelectedGameObject;
                return o == null ? null : o.GetComponent<AbstractSettingWidget>();
            }
        }

        public override void Initialize(IUserInterfaceManager interfaceManager)
        {
            // Cached here because AbortSettings needs it to start the "Back" transition.
            _menuStateMachine = ServiceLocator.Instance.GetService<IMenuStateMachine>();
            base.Initialize(interfaceManager);
        }

        /// <summary>
        /// The widgets are created before the base initialization runs. Categories are filled in
        /// the order audio, game, quality, so the first widget created becomes the default
        /// selection unless one is already assigned.
        /// </summary>
        public override IEnumerator InitializeAsync()
        {
            IConfig config = ServiceLocator.GetService<IConfig>();
            InsertSettings(AudioSettingsContainer, config.GetRegisteredSettingsByCategory(SettingsCategory.Audio));
            InsertSettings(GameSettingsComtainer, config.GetRegisteredSettingsByCategory(SettingsCategory.Game));
            InsertSettings(QualitySettingsContainer, config.GetRegisteredSettingsByCategory(SettingsCategory.Quality));
            return base.InitializeAsync();
        }

        private void InsertSettings(Transform container, IEnumerable<AbstractConfigSetting> settings)
        {
            foreach (AbstractConfigSetting setting in settings)
            {
                // The prefab is chosen from the setting's runtime type, and the widget is parented
                // under the category container.
                AbstractSettingWidget widget = InstantiateSetting(setting, container);
                widget.SetSettingName(setting.Key);
                widget.Localize(_localizationService);
                widget.enabled = true;
                // Only the first widget created gets this role, and only when no default was
                // assigned beforehand. For example, with two audio settings and no preset default,
                // the first audio widget is selected when the screen opens.
                if (DefaultSelectedElement == null)
                    DefaultSelectedElement = widget;
            }
        }

        /// <summary>
        /// A FloatConfigSetting gets the slider prefab and a BoolConfigSetting gets the bool
        /// prefab. Any other setting type falls through to the options prefab.
        /// </summary>
        private AbstractSettingWidget InstantiateSetting(AbstractConfigSetting setting, Transform parent)
        {
            if (setting is FloatConfigSetting)
                return Instantiate(SliderPrefab, parent);
            if (setting is BoolConfigSetting)
                return Instantiate(BoolPrefab, parent);

            return Instantiate(OptionsPrefab, parent);
        }

        protected override bool OnAction(InputAction action, InputState state, bool handled)
        {
            // The base layer gets the first chance at the action. Its result is ORed in so that an
            // action it consumed is not handled again below.
            handled |= base.OnAction(action, state, handled);

            // The buttons react only on release, and only when nothing earlier has handled the
            // action.
            if (state == InputState.Released && !handled)
            {
                switch (action)
                {
                    case InputAction.UICancel:
                        PlayUISound(UISoundType.ClickAbort);
                        AbortSettings();
                        handled = true;
                        break;

                    case InputAction.UIReset:
                        PlayUISound(UISoundType.ClickDefault);
                        SetToDefaults();
                        handled = true;
                        break;
                    case InputAction.UISubmit:
                        PlayUISound(UISoundType.ClickConfirm);
                        SaveSettings();
                        handled = true;
                        break;
                }
            }
            return handled;
        }

        /// <summary>
        /// UILeft and UIRight on release are always marked handled, even when no setting widget is
        /// selected, so they never reach base navigation. Other actions, and any state other than
        /// Released, go to the base handler.
        /// </summary>
        protected override bool OnNavigate(InputAction action, InputState state, bool handled)
        {
            if (state == InputState.Released)
            {
                switch (action)
                {
                    case InputAction.UILeft:
                        if (CurrentSelectedSettings != null)
                            CurrentSelectedSettings.OnPressLeft();
                        handled = true;
                        break;
                    case InputAction.UIRight:
                        if (CurrentSelectedSettings != null)
                            CurrentSelectedSettings.OnPressRight();
                        handled = true;
                        break;
                    default:
                        handled |= base.OnNavigate(action, state, handled);
                        break;
                }
            }
            else
            {
                handled |= base.OnNavigate(action, state, handled);
            }
            return handled;
        }

        public void AbortSettings()
        {
            IConfig config = ServiceLocator.GetService<IConfig>();
            config.Revert();
            // The guard keeps a second "Back" transition from starting while one is already
            // running, for example when cancel is pressed and the hide that follows calls this
            // method again.
            if (!_menuStateMachine.InTransition)
                _menuStateMachine.StartTransition("Back");
        }

        public void SetToDefaults()
        {
            IConfig config = ServiceLocator.GetService<IConfig>();
            config.SetToDefaults();
        }

        public void SaveSettings()
        {
            IConfig config = ServiceLocator.GetService<IConfig>();
            // Only applies the config. Unlike AbortSettings, it starts no transition itself.
            config.Apply(false, false);
        }

        protected override void RegisterDefaultNavigation()
        {
            base.RegisterDefaultNavigation();
            // Left and right are routed to this class's OnNavigate so that they change the
            // selected widget's value.
            InputLayer.RegisterAction(InputAction.UILeft, OnNavigate);
            InputLayer.RegisterAction(InputAction.UIRight, OnNavigate);
        }

        protected override void RegisterActions()
        {
            // Set before the base registration runs.
            InputLayer.UseDefaultNavigation = false;
            base.RegisterActions();
            // Each action is registered together with its on-screen button.
            InputLayer.RegisterAction(InputAction.UICancel, OnAction, AbortButton);
            InputLayer.RegisterAction(InputAction.UIReset, OnAction, DefaultsButton);
            InputLayer.RegisterAction(InputAction.UISubmit, OnAction, SaveButton);
            // These footer keys and fallbacks are the same ones LocalizeContent puts on the three
            // buttons.
            InputLayer.AddFooterElement(InputAction.UICancel, "ui_settings_abort", "Abort");
            InputLayer.AddFooterElement(InputAction.UIReset, "ui_settings_defaults", "Defaults");
            InputLayer.AddFooterElement(InputAction.UISubmit, "ui_settings_saveandback", "Save & Back");
        }

        public override void OnShowStarted()
        {
            base.OnShowStarted();
            ServiceLocator.GetService<IMenuHeader>().SetMenuHeaderType(HeaderType.None);
        }

        public override void OnHideFinished()
        {
            base.OnHideFinished();
            // Runs on every hide, so Revert is called even after the settings were saved.
            AbortSettings();
        }

        protected override void LocalizeContent()
        {
            base.LocalizeContent();

            AudioSettingsLabel.text = Localize("ui_settings_audio_title", "Audio");
            GameSettingsLabel.text = Localize("ui_settings_game_title", "Game");
            QualitySettingsLabel.text = Localize("ui_settings_video_title", "Video");

            AbortButton.GetComponentInChildren<Text>(true).text = Localize("ui_settings_abort", "Abort");
            DefaultsButton.GetComponentInChildren<Text>(true).text = Localize("ui_settings_defaults", "Defaults");
            SaveButton.GetComponentInChildren<Text>(true).text = Localize("ui_settings_saveandback", "Save & Back");
            // GetComponentsInChildren without includeInactive returns only widgets on active
            // objects, so widgets inside an inactive container are not relocalized here.
            AbstractSettingWidget[] widgets = GetComponentsInChildren<AbstractSettingWidget>();
            foreach (AbstractSettingWidget widget in widgets)
            {
                widget.Localize(_localizationService);
            }
        }
    }
}
