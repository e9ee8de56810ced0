using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;

/// <summary>
/// This class handles the displaying and user input for an button used in the settings menu to change controls.
/// </summary>
public class KeybindingButtonWidget : MonoBehaviour
{
    /// <summary>
    /// The button to change the assigned input.
    /// </summary>
    public Button Button;

    /// <summary>
    /// The label showing the assigned input.
    /// </summary>
    public Text Label;

    /// <summary>
    /// Event which is triggered when the button is clicked.
    /// </summary>
    public KeybindingButtonClicked OnClick;

    private AbstractInput _assignedButton;

    public AbstractInput AssignedButton
    {
        get
        {
            return _assignedButton;
        }
        set
        {
            _assignedButton = value;

            if (_assignedButton == null)
            {
                Label.text = string.Empty;
            }
            else
            {
                Label.text = _assignedButton.ShortName;
            }
        }
    }


    void Start()
    {
        // register our custom button delegate to the invokable button events
        Button.onClick.AddListener(ButtonClick);
    }

    void ButtonClick()
    {
        OnClick.Invoke(this);
    }

    public bool IsSelected()
    {
        GameObject current = EventSystem.current.currentSelectedGameObject;
        if (current != null)
        {
            if (Button.gameObject == current)
            {
                return true;
            }
        }
        return false;
    }

}
