/*
 * Shows a sequence of full-screen splash textures, then an end screen until SetLoadingDone is
 * called. The object survives scene loads. Update advances a timer through the entries, and OnGUI
 * draws the current entry over a generated black background. Once all entries are shown and
 * loading is done, the component destroys itself, which frees the background texture.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
	public class SplashScript : MonoBehaviour
	{
		[Serializable]
		public class SplashEntry
		{
			public Texture2D Texture;
			public float ShowDuration = 3.0f;
			public float FadeDuration = 0.5f;
		}

		public SplashEntry[] Entries;
		public Texture2D EndScreen;

		Texture2D _background;
		float _currentTime;
		int _currentIndex;

		bool _isLoadingDone;

		void Awake()
		{
			DontDestroyOnLoad(this);

			// Background is a 1x1 black texture that gets scaled up.
			_background =  new Texture2D(1, 1);
			_background.SetPixel(0, 0, Color.black);
			_background.Apply();
		}

		private void OnDestroy()
		{
			Destroy(_background);
			_background = null;
		}

		public void SetLoadingDone()
		{
			_isLoadingDone = true;
		}

		void Update()
		{
			_currentTime += Time.deltaTime;
			if (_currentIndex < Entries.Length)
			{
				var duration = Entries[_currentIndex].ShowDuration;

				if (_currentTime >= duration)
				{
					_currentIndex++;
					_currentTime = 0;
				}
			}
		}

		void OnGUI()
		{
			var rect = new Rect(0, 0, Screen.width, Screen.height);

			if (_currentIndex < Entries.Length)
			{
				GUI.DrawTexture(rect, _background);

				var fade = Entries[_currentIndex].FadeDuration;

				var duration = Entries[_currentIndex].ShowDuration;

				var oldColor = GUI.color;
				
				// The texture shows only between the fade margins. With ShowDuration 3 and
				// FadeDuration 0.5 it appears from 0.5 to 2.5 seconds, with black before and
				// after.
				if (_currentTime > fade && _currentTime <= duration - fade)
				{
					GUI.DrawTexture(rect, Entries[_currentIndex].Texture);
				}

				GUI.color = oldColor;
			}
			else
			{
				GUI.color = new Color(1, 1, 1, 1);
				GUI.DrawTexture(rect, EndScreen);

				if (_isLoadingDone)
				{
				    Destroy(this);
				}
			}
		}
	}

}
