/*
 * Shows a boolean setting as a pair of On/Off labels and marks the current value by giving its
 * label ColorOn and ScaleOn and the other label ColorOff and ScaleOff. Left sets the value true,
 * right sets it false, and a click flips it. Each real change writes to the BoolConfigSetting,
 * refreshes the labels and plays a ClickSwitch UI sound.
 */
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.SettingWidgets
{
    public class BoolSettingWidget : AbstractSettingWidget
    {
        public Text LabelOn;
        public Text LabelOff;

        public Color ColorOn = Color.yellow;
        public Color ColorOff = Color.grey;

        public float ScaleOn = 1.3f;
        public float ScaleOff = 1f;

        private BoolConfigSetting BoolSetting
        {
            // Null when no setting is bound or the bound setting is not a BoolConfigSetting, since
            // as returns null on a failed cast. The members below check for this and do not throw.
            get { return this._setting as BoolConfigSetting; }
        }

        public bool Value
        {
            get
            {
                if (this.BoolSetting != null)
                {
                    return this.BoolSetting.BoolValue;
                }
                Debug.LogWarning("No Bool Setting found for key " + this.SettingName);
                return false;
            }
            set
            {
                // Writes and refreshes only when the value actually changes, so assigning the same
                // value does nothing.
                if (this.BoolSetting == null)
                {
                    Debug.LogWarning("No Bool Setting found for key " + this.SettingName);
                }
                else if (this.BoolSetting.BoolValue != value)
                {
                    this.BoolSetting.BoolValue = value;
                    this.UpdateGUIElements();
                }
            }
        }

        public override string CurrentValue
        {
            get
            {
                if (this.BoolSetting != null)
                {
                    return this.BoolSetting.Value;
                }
                Debug.LogWarning("No Bool Setting found for key " + this.SettingName);
                return string.Empty;
            }
            set
            {
                // Unlike Value, the string setter always writes and refreshes; RegisterForChanges
                // and config change messages push values in through this path.
                if (this.BoolSetting == null)
                {
                    Debug.LogWarning("No Bool Setting found for key " + this.SettingName);
                    return;
                }
                this.BoolSetting.Value = value;
                this.UpdateGUIElements();
            }
        }

        public override void Localize(ILocalizationService localizer)
        {
            base.Localize(localizer);
            LabelOn.text = localizer.LocalizeString("settings_on", "On");
            LabelOff.text = localizer.LocalizeString("settings_off", "Off");
        }

        protected override void UpdateGUIElements()
        {
            // A missing setting falls to the else branch and highlights Off. With the defaults,
            // the active label is drawn yellow at scale 1.3 and the other grey at scale 1.
            if (BoolSetting != null && BoolSetting.BoolValue)
            {
                LabelOn.color = ColorOn;
                LabelOff.color = ColorOff;

                LabelOn.rectTransform.localScale = ScaleOn * Vector3.one;
                LabelOff.rectTransform.localScale = ScaleOff * Vector3.one;
            }
            else
            {
                LabelOn.color = ColorOff;
                LabelOff.color = ColorOn;

                LabelOn.rectTransform.localScale = ScaleOff * Vector3.one;
                LabelOff.rectTransform.localScale = ScaleOn * Vector3.one;
            }
        }

        public override void OnPressRight()
        {
            // Right only acts when the value is true, so pressing right while already off plays no
            // sound.
            if (Value)
            {
                Value = false;
                ServiceLocator.GetService<ISoundManager>().PlayUISound(UISoundType.ClickSwitch, null, null);
            }
        }

        public override void OnPressLeft()
        {
            // Mirror of OnPressRight: left only acts while the value is false.
            if (!Value)
            {
                Value = true;
                ServiceLocator.GetService<ISoundManager>().PlayUISound(UISoundType.ClickSwitch, null, null);
            }
        }

        public override void OnClick()
        {
            // The click sound plays before toggling, and it plays even when no setting is bound.
            ServiceLocator.GetService<ISoundManager>().PlayUISound(UISoundType.ClickSwitch, null, null);
            this.Value = !Value;
        }
    }
}
