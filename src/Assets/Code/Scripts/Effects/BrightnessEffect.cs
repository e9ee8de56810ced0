/*
 * Camera post-processing step that sends Brightness, remapped through BrightnessCurve, to the
 * shader's _Brightness value and redraws the frame with it; if resource checks fail, the frame is
 * copied through unchanged.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Effects;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("Image Effects/Custom/Brightness")]
public class BrightnessEffect : PostEffectsBase
{
	public Shader brightnessShader;
	private Material brightnessMaterial;

	public float Brightness = 0.5f;
	public AnimationCurve BrightnessCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	public override bool CheckResources()
	{
		CheckSupport(false);
		brightnessMaterial = CheckShaderAndCreateMaterial(brightnessShader, brightnessMaterial);

		if (!isSupported)
			ReportAutoDisable();
		return isSupported;
	}

	public void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (!CheckResources())
		{
			// Without this copy the destination would get no image this frame.
			Graphics.Blit(source, destination);
			return;
		}

		// With the default linear curve, Brightness 0.5 evaluates to 0.5.
		brightnessMaterial.SetFloat ("_Brightness", BrightnessCurve.Evaluate(Brightness));
		Graphics.Blit(source, destination, brightnessMaterial);
	}
}
