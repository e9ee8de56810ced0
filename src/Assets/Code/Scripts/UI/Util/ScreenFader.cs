/*
 * Fades a full-screen UI Image from its current color to a target color over a set time, one fade
 * at a time. The component registers itself under Key with the service locator in Awake, callers
 * start a fade through FadeToColor or FadeToClear, and Update advances the active fade each frame.
 * Starting a new fade aborts a running one, whose callback gets false; a fade that reaches its end
 * passes true to its callback.
 */
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.GameCoreLib;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    public class ScreenFader : MonoBehaviour, IScreenFader
    {
        public Image FullScreenImage;

        public string Key;

        /// <summary>
        /// The active fade, or null when idle; Update returns at once while it is null.
        /// </summary>
        private Settings _currentFade;

        private float _fadeTimeElapsed;

        /// <summary>
        /// The color the current fade interpolates from, captured when the fade starts.
        /// </summary>
        private Color _startColor = Color.white;

        public class Settings
        {
            public Color TargetColor;

            public float FadeTime;

            public bool IgnoreTimeScale;

            public ScreenFadeCallback Callback;

            public Settings(Color targetColor, float fadeTime, bool ignoreTimeScale, ScreenFadeCallback callback)
            {
                TargetColor = targetColor;
                FadeTime = fadeTime;
                IgnoreTimeScale = ignoreTimeScale;
                Callback = callback;
            }
        }

        private void Awake()
        {
            ServiceLocator.Instance.RegisterInstance<IScreenFader>(Key, this);
        }

        private void Update()
        {
            if (_currentFade == null)
            {
                return;
            }

            // Unscaled time keeps a fade running while Time.timeScale is zero, such as during a
            // pause.
            float deltaTime = _currentFade.IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            _fadeTimeElapsed += deltaTime;
            // A FadeTime of zero or less lands here on the first frame, so the color snaps to the
            // target and the division in the other branch is never reached with it.
            if (_fadeTimeElapsed >= _currentFade.FadeTime)
            {
                FullScreenImage.color = _currentFade.TargetColor;
                // The fade is cleared before the callback runs, so a callback that starts another
                // fade is neither overwritten nor aborted by this one.
                ScreenFadeCallback callback = _currentFade.Callback;
                _currentFade = null;
                if (callback != null)
                {
                    callback(true);
                }
            }
            else
            {
                // Example: fading from opaque white to clear white over 2 seconds, at 0.5 seconds
                // elapsed the factor is 0.25 and the alpha is 0.75.
                FullScreenImage.color = Color.Lerp(_startColor, _currentFade.TargetColor, _fadeTimeElapsed / _currentFade.FadeTime);
            }
        }

        private void AbortCurrentFade()
        {
            _fadeTimeElapsed = 0;
            if (_currentFade != null && _currentFade.Callback != null)
            {
                ScreenFadeCallback callback = _currentFade.Callback;
                _currentFade = null;
                if (callback != null)
                {
                    callback(false);
                }
            }
        }

        public void FadeToColor(Color targetColor, float fadeTime, bool ignoreTimeScale, ScreenFadeCallback callback)
        {
            AbortCurrentFade();
            _currentFade = new Settings(targetColor, fadeTime, ignoreTimeScale, callback);
            // Taken after the abort, so a fade interrupted midway continues from the color it had
            // reached.
            _startColor = FullScreenImage.color;
        }

        public void FadeToClear(float fadeTime, bool ignoreTimeScale, ScreenFadeCallback callback)
        {
            AbortCurrentFade();
            // Keeps the image's current RGB and only drops alpha to zero, so the fade to clear
            // keeps the tint.
            Color color = FullScreenImage.color;
            color.a = 0;
            _currentFade = new Settings(color, fadeTime, ignoreTimeScale, callback);
            _startColor = FullScreenImage.color;
        }
    }
}
