/*
 * Lets a behaviour be handed a provider reporting audio level and talking state.
 */
using UnityEngine;

namespace GalsaNia.Emotion {
	public interface ISpeachBehaviour {
		void SetSpeechProvider(ISpeachProvider provider);
	}

	public interface ISpeachProvider {
		float GetCurrentAudioLevel();
		bool IsTalking { get; }
	}
}
