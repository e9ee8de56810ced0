using UnityEngine.PostProcessing;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Effects
{
	// Post processing whose vignette and exposure can be raised at runtime on top of a default profile.
	// The behaviour works on its own copy of the profile, so the profile asset stays untouched.
	public class TweakablePostProcessingBehaviour : PostProcessingBehaviour
	{
		public PostProcessingProfile DefaultProfile;
		public float VignetteIntensity;
		public float ExposureIntensity;

		private PostProcessingProfile _tweakedProfile;
		private float _defaultVignetteIntensity;
		private bool _defaultVignetteEnabled;
		private float _baseExposure;
		private float _writtenExposure = float.NaN;

		protected virtual void Awake()
		{
			// A profile already assigned wins over DefaultProfile.
			if (profile != null)
			{
				ForceDefaultProfile(profile);
			}
			else if (DefaultProfile != null)
			{
				ForceDefaultProfile(DefaultProfile);
			}
		}

		public void ForceDefaultProfile(PostProcessingProfile defaultProfile)
		{
			DefaultProfile = defaultProfile;
			// Instantiate makes a copy, so the tweaks below never write into the profile asset.
			_tweakedProfile = defaultProfile != null ? Instantiate(defaultProfile) : null;
			profile = _tweakedProfile;
			// NaN equals nothing, so the next Update reads the base exposure from the new copy.
			_writtenExposure = float.NaN;

			if (defaultProfile != null)
			{
				_defaultVignetteEnabled = defaultProfile.vignette.enabled;
				// A disabled vignette counts as intensity 0. An enabled default of 0.3 plus
				// VignetteIntensity 0.2 gives 0.5.
				_defaultVignetteIntensity = _defaultVignetteEnabled ? defaultProfile.vignette.settings.intensity : 0f;
			}
		}

		protected virtual void Update()
		{
			// a profile set from outside becomes the new default
			if (profile == null && DefaultProfile != null)
			{
				ForceDefaultProfile(DefaultProfile);
			}
			else if (profile != null && profile != _tweakedProfile)
			{
				// Any profile assigned from outside is copied and becomes the new default.
				ForceDefaultProfile(profile);
			}
			if (profile == null)
			{
				return;
			}

			// The settings are copied out, changed and assigned back. Changing the copy alone
			// would not reach the profile.
			var vignette = profile.vignette.settings;
			vignette.intensity = _defaultVignetteIntensity + VignetteIntensity;
			profile.vignette.settings = vignette;
			profile.vignette.enabled = _defaultVignetteEnabled || VignetteIntensity > 0f;

			// the colour grading may be replaced by a subclass, so the exposure is raised on what it finds
			var colorGrading = profile.colorGrading.settings;
			// A value different from the last written one was set elsewhere and becomes the new
			// base. Base 1 with ExposureIntensity 0.5 writes 1.5, and reading 1.5 next frame keeps
			// base 1.
			if (colorGrading.basic.postExposure != _writtenExposure)
			{
				_baseExposure = colorGrading.basic.postExposure;
			}
			colorGrading.basic.postExposure = _baseExposure + ExposureIntensity;
			_writtenExposure = colorGrading.basic.postExposure;
			profile.colorGrading.settings = colorGrading;
		}
	}
}
