/*
 * Post-processing behaviour that blends the colour grading of two profiles by Factor and writes
 * the result into the active profile before the base update runs. The blend is recomputed only
 * when Factor has changed since the last blend and both profiles are assigned.
 */
using UnityEngine;

using UnityEngine.PostProcessing;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Effects
{
	public class BlendablePostProcessingBehaviour : TweakablePostProcessingBehaviour
	{
		public PostProcessingProfile ProfileA;
		public PostProcessingProfile ProfileB;
		public float Factor;
			
		/// <summary>
		/// Starts at -1 so the first Update blends for any Factor other than -1.
		/// </summary>
		private float _lastUpdateFactor = -1;

		protected override void Update ()
		{
			if (_lastUpdateFactor != Factor && ProfileA != null && ProfileB != null)
			{
				// Only colour grading is blended, and the active profile's other effects are left
				// as they are.
				profile.colorGrading.settings = LerpColorGrading(ProfileA.colorGrading.settings, ProfileB.colorGrading.settings, Factor);

				_lastUpdateFactor = Factor;
			}
			base.Update ();
		}

		/// <summary>
		/// Builds new settings from the two inputs. Mathf.Lerp, Vector3.Lerp and Color.Lerp clamp t
		/// to the range 0 to 1, so contrast 1 and 1.5 at t 0.4 gives 1.2, and a t of 1.7 acts as 1.
		/// </summary>
		private ColorGradingModel.Settings LerpColorGrading(ColorGradingModel.Settings from, ColorGradingModel.Settings to, float t)
		{
			var settings = new ColorGradingModel.Settings();
			settings.basic.contrast = Mathf.Lerp(from.basic.contrast, to.basic.contrast, t);
			settings.basic.hueShift = Mathf.Lerp(from.basic.hueShift, to.basic.hueShift, t);
			settings.basic.postExposure = Mathf.Lerp(from.basic.postExposure, to.basic.postExposure, t);
			settings.basic.saturation = Mathf.Lerp(from.basic.saturation, to.basic.saturation, t);
			settings.basic.temperature = Mathf.Lerp(from.basic.temperature, to.basic.temperature, t);
			settings.basic.tint = Mathf.Lerp(from.basic.tint, to.basic.tint, t);
			settings.channelMixer.blue = Vector3.Lerp(from.channelMixer.blue, to.channelMixer.blue, t);
			settings.channelMixer.green = Vector3.Lerp(from.channelMixer.green, to.channelMixer.green, t);
			settings.channelMixer.red = Vector3.Lerp(from.channelMixer.red, to.channelMixer.red, t);
			// The colour wheel mode, the curves and the tonemapper are not interpolated; they are
			// taken unchanged from the first settings.
			settings.colorWheels.mode = from.colorWheels.mode;
			settings.colorWheels.linear.gain = Color.Lerp(from.colorWheels.linear.gain, to.colorWheels.linear.gain, t);
			settings.colorWheels.linear.gamma = Color.Lerp(from.colorWheels.linear.gamma, to.colorWheels.linear.gamma, t);
			settings.colorWheels.linear.lift = Color.Lerp(from.colorWheels.linear.lift, to.colorWheels.linear.lift, t);
			settings.colorWheels.log.offset = Color.Lerp(from.colorWheels.log.offset, to.colorWheels.log.offset, t);
			settings.colorWheels.log.power = Color.Lerp(from.colorWheels.log.power, to.colorWheels.log.power, t);
			settings.colorWheels.log.slope = Color.Lerp(from.colorWheels.log.slope, to.colorWheels.log.slope, t);
			settings.curves = from.curves;
			settings.tonemapping.neutralBlackIn = Mathf.Lerp(from.tonemapping.neutralBlackIn, to.tonemapping.neutralBlackIn, t);
			settings.tonemapping.neutralBlackOut = Mathf.Lerp(from.tonemapping.neutralBlackOut, to.tonemapping.neutralBlackOut, t);
			settings.tonemapping.neutralWhiteClip = Mathf.Lerp(from.tonemapping.neutralWhiteClip, to.tonemapping.neutralWhiteClip, t);
			settings.tonemapping.neutralWhiteIn = Mathf.Lerp(from.tonemapping.neutralWhiteIn, to.tonemapping.neutralWhiteIn, t);
			settings.tonemapping.neutralWhiteLevel = Mathf.Lerp(from.tonemapping.neutralWhiteLevel, to.tonemapping.neutralWhiteLevel, t);
			settings.tonemapping.neutralWhiteOut = Mathf.Lerp(from.tonemapping.neutralWhiteOut, to.tonemapping.neutralWhiteOut, t);
			settings.tonemapping.tonemapper = from.tonemapping.tonemapper;
			return settings;
		}
	}
}
