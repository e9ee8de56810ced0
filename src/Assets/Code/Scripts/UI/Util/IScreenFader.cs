/*
 * Contract for fading the screen to a colour or to clear over a time, optionally ignoring time
 * scale, with a callback reporting whether the fade succeeded.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util {

	public delegate void ScreenFadeCallback(bool successful);

	public interface IScreenFader {

		void FadeToColor(Color targetColor, float fadeTime, bool ignoreTimeScale, ScreenFadeCallback callback = null);
		void FadeToClear(float fadeTime, bool ignoreTimeScale = false, ScreenFadeCallback callback = null);
	}

}
