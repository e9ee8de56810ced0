using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Effects
{
public class DreamEffect : MonoBehaviour {

/// <summary>
/// Static, so one material is shared by every DreamEffect and created on the first render.
/// </summary>
static Material dreamMaterial = null;
public Texture2D distortion;
public Texture2D falloff;
public float distortionFactor;
public float falloffFactor;

void OnRenderImage(RenderTexture source, RenderTexture destination)
{
// Create the material used to process video,
// if not already assigned an existing instance
	if (!dreamMaterial)
		{
		dreamMaterial = new Material (Shader.Find("Hidden/KA/DreamEffect"));
		}

	dreamMaterial.SetTexture("_MainTex", source);
	dreamMaterial.SetTexture("_Distortion", distortion);
	dreamMaterial.SetTexture("_FalloffTex", falloff);
	// Inspector values are scaled down: distortionFactor 5 becomes 0.005, and falloffFactor 50
	// becomes 0.5.
	dreamMaterial.SetFloat("_DistortionFactor", distortionFactor/1000);
	dreamMaterial.SetFloat("_FalloffFactor", falloffFactor/100);
	
// Copy source to destination , applying the material
Graphics.Blit(source, destination, dreamMaterial);
}
}
}
