using GalsaNia.GameCoreLib;
using UnityEngine;


namespace GalsaNia.Audio
{
	/// <summary>
	/// Attach this component to gameobjects to request music startup.
	/// </summary>
	[AddComponentMenu("GalsaNia/Audio/Music Request")]
	public class MusicRequest : MonoBehaviour {

		public string musicId;

		/// <summary>
		/// Name of the Mixergroup to use in this MusicRequest. If nothing is specified, the default mixer for music is used
		/// </summary>
		[Tooltip("Name of the Mixergroup to use in this MusicRequest. If nothing is specified, the default mixer for music is used")]
		public string mixerName;

		
		public float fadeTime = 1f;

		public float volume = 1.0f;

		public int priority = 50;

		public GalsaNia.Audio.MusicItem.MusicPlayMode playMode = GalsaNia.Audio.MusicItem.MusicPlayMode.Loop;

		public float minDelay = 60;

		public float maxDelay = 360;

		// Use this for initialization
		public void Start ()
		{
			var soundmanager = ServiceLocator.Instance.GetService<ISoundManager>();
			// Only registers this request with the sound manager; nothing is played from this
			// component.
			soundmanager.SetSceneMusic(this);
		}
	}
}
