/*
 * Lighting preset: Activate applies its skybox, ambient intensity and Light, and Deactivate, also
 * run on Awake, clears the skybox and turns off the Light.
 */
using UnityEngine;

public class Environment : MonoBehaviour
{
	public Material sky;
	public float AmbientIntensity = 1f;

	void Awake()
	{
		Deactivate();
	}

	public void Activate()
	{
		RenderSettings.skybox = sky;
		GetComponent<Light>().enabled = true;
		RenderSettings.ambientIntensity = AmbientIntensity;
	}

	public void Deactivate()
	{
		RenderSettings.skybox = null;
		GetComponent<Light>().enabled = false;
	}
}
