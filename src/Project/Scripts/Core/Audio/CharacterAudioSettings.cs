/*
 * Holds per-character sound mappings in a ScriptableObject and resolves a sound event name to a
 * sound id. A lookup walks the given character ids in order, skipping empty or unknown ones, and
 * returns the first non-null id. Within one character, randomized entries with a cooldown are
 * searched before plain fixed mappings. A step sound is chosen by the event name and then by the
 * first ground entry whose navmesh area bits overlap the given mask. Reset clears the cooldown of
 * every randomized entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrics;
using Object = UnityEngine.Object;

namespace GalsaNia.Audio
{
	public class CharacterAudioSettings : ScriptableObject
	{
		public CharacterSoundCollection characterSounds;


		public void Reset()
		{
			characterSounds.Reset();
		}
		[Serializable]
		public class LocalizedEventSoundEntry
		{
			public string SoundEvent;
			public string[] SoundIds;
			public float CooldownInSeconds;

			private string _lastId;
			private float _lastTimestamp;

			public string GetRandomSoundId()
			{
				// During the cooldown this returns null. GetSoundId passes that null on without
				// checking this character's plain entries, so the collection moves on to the next
				// character.
				if (_lastTimestamp + CooldownInSeconds > Time.realtimeSinceStartup)
				{
					return null;
				}
				if (SoundIds.Length == 1)
				{
					_lastId = SoundIds[0];
				}
				else
				{
					// With several ids, the id returned last time is left out of the draw, so the
					// same sound is not picked twice in a row; on the first call _lastId is null
					// and nothing is excluded.
					_lastId = Rnd.Draw(SoundIds.Except(new[] {_lastId}));
				}


				// The timestamp is taken only when an id is returned, so the cooldown counts from
				// the last sound actually handed out.
				_lastTimestamp = Time.realtimeSinceStartup;
				return _lastId;
			}

			public void Reset()
			{
				// Clearing the timestamp ends any running cooldown, but the last id is kept, so
				// the next draw still avoids it.
				_lastTimestamp = 0;
			}
		}

		[Serializable]
		public class GroundStepSoundEntry
		{
			[NavMeshArea]
			public int Mask;
			public string SoundId;
		}

		[Serializable]
		public class StepSoundEntry
		{
			public string SoundEvent;
			public GroundStepSoundEntry[] GroundStepSoundEntries;

			public string GetSoundForGround(int groundMask)
			{
				foreach (var groundStepSoundEntry in GroundStepSoundEntries)
				{
					// Masks are bit sets and the first entry sharing any bit wins. For example, an
					// entry mask of 6 matches a ground mask of 4.
					if ((groundStepSoundEntry.Mask & groundMask) > 0)
					{
						return groundStepSoundEntry.SoundId;
					}
				}
				return null;
			}
		}

		[Serializable]
		public class EventSoundEntry
		{
			public string SoundEvent;
			public string SoundId;
		}

		[Serializable]
		public class CharacterSoundSettings
		{
			public string name;

			public List<EventSoundEntry> eventSounds;

			public List<LocalizedEventSoundEntry> localizedEventSounds;

			public List<StepSoundEntry> StepSoundEntries; 

			internal string GetSoundId(string characterSoundEvent)
			{
				// A randomized entry takes precedence over a plain entry with the same event name.
				var localizedEventSoundEntry = localizedEventSounds.Find(i => i.SoundEvent == characterSoundEvent);
				if (localizedEventSoundEntry != null)
				{
					return localizedEventSoundEntry.GetRandomSoundId();
				}
				var eventSoundEntry = eventSounds.Find(i => i.SoundEvent == characterSoundEvent);
				if (eventSoundEntry != null)
				{
					return eventSoundEntry.SoundId;
				}
				return null;
			}

			internal string GetStepSoundId(string characterSoundEvent, int groundMask)
			{
				var stepSoundEntry = StepSoundEntries.Find(i => i.SoundEvent == characterSoundEvent);
				if (stepSoundEntry != null)
				{
					return stepSoundEntry.GetSoundForGround(groundMask);
				}
				return null;
			}


			public void Reset()
			{
				foreach (var localizedEventSoundEntry in localizedEventSounds)
				{
					localizedEventSoundEntry.Reset();
				}
			}
		}

		[Serializable]
		public class CharacterSoundCollection
		{
			public List<CharacterSoundSettings> characters;

			public string GetEventSoundId(string eventId, params string[] characterIds)
			{
				foreach (var characterSoundSettings in GetCharacter(characterIds))
				{
					var soundId = characterSoundSettings.GetSoundId(eventId);
					if (soundId != null)
					{
						return soundId;
					}
				}
				return null;
			}

			public string GetGroundSoundId(string eventId, int groundMask, params string[] characterIds)
			{
				foreach (var characterSoundSettings in GetCharacter(characterIds))
				{
					var soundId = characterSoundSettings.GetStepSoundId(eventId, groundMask);
					if (soundId != null)
					{
						return soundId;
					}
				}
				return null;
			}

			/// <summary>
			/// The enumeration is lazy and yields matches in the order of characterIds, so the
			/// lookups stop at the first character that gives an id.
			/// </summary>
			public IEnumerable<CharacterSoundSettings> GetCharacter(params string[] characterIds)
			{
				foreach (var characterId in characterIds)
				{
					if (string.IsNullOrEmpty(characterId))
					{
						continue;
					}
					var character = characters.Find(i => i.name == characterId);
					if (character != null)
					{
						yield return character;
					}
				}
			}

			public void Reset()
			{
				foreach (var characterSoundSettings in characters)
				{
					characterSoundSettings.Reset();
				}
			}
		}
	}
}
