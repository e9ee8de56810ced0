using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;

/// <summary>
/// This class handles the displaying and user input for an left/right axis used in the settings menu to change controls.
/// This is a little more complicated, because an axis has a positive and a negative value and both can be changed.
/// </summary>
public class KeybindingAxisWidget : MonoBehaviour
{
    /// <summary>
    /// The button to change the negative half of the axis.
    /// </summary>
    public Button NegativeAxisButton;

    /// <summary>
    /// The button to change the positive half of the axis.
    /// </summary>
    public Button PositiveAxisButton;

    /// <summary>
    /// The label showing the negative half of the axis.
    /// </summary>
    public Text NegativeAxisLabel;

    /// <summary>
    /// The label showing the positive half of the axis.
    /// </summary>
    public Text PositiveAxisLabel;

    /// <summary>
    /// Event which is triggered when one of the two buttons is clicked.
    /// </summary>
    public KeybindingHalfAxisClicked OnClickHalfAxis;

    private AbstractInput _assignedAxis;

    public AbstractInput AssignedAxis
    {
        get
        {
            return _assignedAxis;
        }
        set
        {
            _assignedAxis = value;

            if (_assignedAxis == null)
            {
                NegativeAxisLabel.text = string.Empty;
                PositiveAxisLabel.text = string.Empty;
            }
            else
            {
                string name = _assignedAxis.ShortName;
                switch (_assignedAxis.Type)
                {
                    case AbstractInputType.ButtonNegative:
                    case AbstractInputType.HalfAxisNegative:
                        // don't display '-'
                        if (name.EndsWith("-"))
                        {
                            name = name.Substring(0, name.Length - 1);
                        }
                        NegativeAxisLabel.text = name;
                        PositiveAxisLabel.text = string.Empty;
                        break;
                    case AbstractInputType.ButtonPositive:
                    case AbstractInputType.HalfAxisPositive:
                        NegativeAxisLabel.text = string.Empty;
                        PositiveAxisLabel.text = name;
                        break;
                    case AbstractInputType.CombinedInput:
                        var combined = (CombinedAxisInput)_assignedAxis;
                        string name1 = combined.Axis1.ShortName;
                        if (name1.EndsWith("-"))
                        {
                            name1 = name1.Substring(0, name1.Length - 1);
                        }
                        NegativeAxisLabel.text = name1;
                        PositiveAxisLabel.text = combined.Axis2.ShortName;
                        break;
                    case AbstractInputType.FullAxis:
                        NegativeAxisLabel.text = name + "-";
                        PositiveAxisLabel.text = name + "+";
                        break;
                    case AbstractInputType.FullAxisInverted:
                        if (name.EndsWith(".Inv"))
                        {
                            name = name.Substring(0, name.Length - 4);
                        }
                        NegativeAxisLabel.text = name + "+";
                        PositiveAxisLabel.text = name + "-";
                        break;
                    default: throw new NotImplementedException(_assignedAxis.Type.ToString());
                }
            }
        }
    }

    void Start()
    {
        // register our custom button delegate to the invokable button events
        NegativeAxisButton.onClick.AddListener(HalfAxisNegativeClick);
        PositiveAxisButton.onClick.AddListener(HalfAxisPositiveClick);
    }

    void HalfAxisNegativeClick()
    {
        OnClickHalfAxis.Invoke(this, true);
    }

    void HalfAxisPositiveClick()
    {
        OnClickHalfAxis.Invoke(this, false);
    }

    public bool IsSelected()
    {
        GameObject current = EventSystem.current.currentSelectedGameObject;
        if (current != null)
        {
            if (PositiveAxisButton.gameObject == current ||
                NegativeAxisButton.gameObject == current)
            {
                return true;
            }
        }
        return false;
    }

}
