/*
 * Cycles which one of a list of behaviours is switched on. Enabling this component, or a key-up of
 * either assigned key, disables every listed behaviour and turns on the next one, wrapping to the
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleComponentWithButton : MonoBehaviour
{
    #region panel component

    public KeyCode Button = KeyCode.Q;
    public KeyCode AlternativeButton = KeyCode.JoystickButton1;
    public List<MonoBehaviour> ComponentList = new List<MonoBehaviour>();
    
    #endregion

    void OnEnable()
    {
        if (ComponentList.Count == 0)
        {
            UnityEngine.Debug.LogWarning("no elements in ComponentList");
            this.enabled = false;
            return;
        }

        EnableNextComponent();
    }

    void EnableNextComponent()
    {
        foreach (MonoBehaviour component in ComponentList)
        {
            component.enabled = false;
        }

        // _index starts at -1, so the first call lands on 0. With three entries, the sequence runs
        // 0, 1, 2, 0.
        ++_index;
        if (_index >= ComponentList.Count || _index < 0)
        {
            _index = 0;
        }

        ComponentList[_index].enabled = true;
    }


    void Update ()
    {
		if(Input.GetKeyUp(Button) || Input.GetKeyUp(AlternativeButton))
        {
            EnableNextComponent();
        }
	}

    #region private

    private int _index = -1;

    #endregion
}
