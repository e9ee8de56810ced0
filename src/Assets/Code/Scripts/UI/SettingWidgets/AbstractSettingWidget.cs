/*
 * Provides a base for menu rows that show and edit one named config setting, built on Unity's
 * Selectable. Once a name is known (set in the Inspector before Awake, or later through
 * SetSettingName), the widget looks the setting up in the config service and copies its value into
 * CurrentValue. It also subscribes once to temporary-change messages, so the shown value follows
 * the setting, and it unsubscribes in OnDestroy. Subclasses supply value display and left, right
 * and click behaviour, while this base limits keyboard navigation to vertical moves between
 * setting widgets.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.SettingWidgets
{
    public abstract class AbstractSettingWidget : Selectable
    {
        public string SettingName;
        private IConfig _config;
        /// <summary>
        /// Stays null when the name is not found in the config, which is why OnValueChanged checks
        /// it.
        /// </summary>
        protected AbstractConfigSetting _setting;
        /// <summary>
        /// Guid.Empty means no subscription yet; the check before subscribing keeps repeated
        /// SetSettingName calls from subscribing twice.
        /// </summary>
        private System.Guid _sub;
        public Text TitelLabel;

        public abstract string CurrentValue { get; set; }
        public abstract void OnPressRight();
        public abstract void OnPressLeft();
        public abstract void OnClick();
        protected abstract void UpdateGUIElements();

        protected override void Awake()
        {
            base.Awake();
            if (!string.IsNullOrEmpty(this.SettingName))
            {
                this.RegisterForChanges();
            }
        }

        public void SetSettingName(string name)
        {
            SettingName = name;
            this.RegisterForChanges();
        }

        private void RegisterForChanges()
        {
            this._config = ServiceLocator.GetService<IConfig>();
            // For an unknown name, no value is copied and nothing is subscribed, yet
            // UpdateGUIElements still runs.
            if (_config.HasSetting(SettingName))
            {
                this._setting = _config.GetSetting(SettingName);
                this.CurrentValue = _setting.Value;

                if (_sub == System.Guid.Empty)
                    _sub = ServiceLocator.GetService<IMessageBus>()
                        .Subscribe<ConfigTempChangedMessage>(this.OnValueChanged);
            }

            this.UpdateGUIElements();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Redraws on every re-enable so the visuals match CurrentValue again.
            this.UpdateGUIElements();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ServiceLocator.GetService<IMessageBus>().Unsubscribe<ConfigTempChangedMessage>(_sub);
        }

        private void OnValueChanged(ConfigTempChangedMessage msg)
        {
            if (_setting != null && msg.Key == this._setting.Key)
            {
                this.CurrentValue = this._setting.Value;
            }
        }

        public virtual void Localize(ILocalizationService localizer)
        {
            // For example, the name "Volume" is looked up under "settings_key_Volume", with the
            // raw name as the second argument.
            TitelLabel.text = localizer.LocalizeString("settings_key_" + SettingName, SettingName);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
            this.Select();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            this.OnClick();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            if (this.interactable)
                DoStateTransition(SelectionState.Normal, false);
            else
                DoStateTransition(SelectionState.Disabled, false);
        }

        public override Selectable FindSelectableOnLeft()
        {
            // Left and right return null so those inputs never move focus away from this row.
            return null;
        }

        public override Selectable FindSelectableOnRight()
        {
            return null;
        }

        public override Selectable FindSelectableOnDown()
        {
            Selectable down = base.FindSelectableOnDown();
            // Focus only moves down onto another setting widget; any other neighbour yields null,
            // so focus stays put.
            if (down != null && down.GetComponent<AbstractSettingWidget>() == null)
                return null;
            return down;
        }

        public override Selectable FindSelectableOnUp()
        {
            Selectable up = base.FindSelectableOnUp();
            if (up != null && up.GetComponent<AbstractSettingWidget>() == null)
                return null;
            return up;
        }
    }
}
