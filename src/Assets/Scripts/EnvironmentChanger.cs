/*
 * Cycles through the Environment components on its direct children, keeping one active at a time.
 * The first is active at Start, and each release of C or joystick button 3 moves to the next,
 * wrapping to the first after the last. A box in the top-right corner shows the current sky and
 * light names.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnvironmentChanger : MonoBehaviour
{
	private int currentIdx;

	private List<Environment> environments;

	void Start()
	{
		environments = new List<Environment>();
		foreach (Transform child in transform)
		{
			var e = child.GetComponent<Environment>();
			environments.Add(e);
		}
		currentIdx = 0;
		if (environments.Count == 0)
		{
			Debug.LogWarning("no Environments in children of EnvironmentChanger");
			// Disabling stops Unity from calling Update and OnGUI, which would index the empty
			// list.
			enabled = false;
			return;
		}
		environments[currentIdx].Activate();
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.C)|| Input.GetKeyUp(KeyCode.JoystickButton3))
		{
			environments[currentIdx].Deactivate();
			currentIdx++;
			if (currentIdx >= environments.Count)
			{
				currentIdx = 0;
			}
			environments[currentIdx].Activate();
		}
	}

	void OnGUI()
	{
		GUILayout.BeginArea(new Rect(Screen.width - 300, 0, 300, 300));
		GUILayout.BeginVertical();
		string skyName = environments[currentIdx].sky == null ? "null" : environments[currentIdx].sky.name;
		GUILayout.Label("Current Environment: " + skyName);
		string lightName = environments[currentIdx].GetComponent<Light>() == null ? "null" : environments[currentIdx].GetComponent<Light>().name;
		GUILayout.Label("Current LightSettings: " + lightName);
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
