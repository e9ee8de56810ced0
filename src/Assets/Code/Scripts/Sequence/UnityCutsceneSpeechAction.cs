/*
 * Plays a cutscene speech clip and shows or hides its subtitle texts as the sequence playback
 * advances. Start asks the sound manager for a playback item, ties the clip's clock to the
 * sequence time minus an offset, blocks other sound effects while it plays, and caches the speech
 * entries and the latest Stop time. Each Update then scans the time window covered since the
 * previous Update, showing entries that start in it and removing entries that stop in it. Shown
 * texts are kept in a set, so showing or removing the same text twice has no effect. Finishing and
 * Abort both remove every text still on screen.
 */
using GalsaNia.Audio;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Sequence.Actions;
using GalsaNia.GameCoreLib.Views;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityCutsceneSpeechAction : CutsceneSpeechAction
    {
        /// <summary>
        /// Texts currently on screen; ShowSpeech and RemoveSpeech consult it so each view call
        /// happens at most once per text.
        /// </summary>
        private HashSet<ISpokenTextComponent> _shownSpeeches = new HashSet<ISpokenTextComponent>();
        private SpeechPlacbackItem _playbackItem;
        private float _offset;
        private float _lastPlaybackTime;
        private List<CutsceneSpeechEntry> _speeches;
        private bool _clipLogged;
        private float _endtime;
        
        protected override void Start()
        {
            // use the current sequence position if we sync up with cutscene
            if (UseSyncronizeOffset)
            {
                // With syncing, speech time 0 is the sequence time at which this action starts;
                // without it, speech times are read as absolute sequence times.
                _offset = currentPlayback.Time;
            }
            else
            {
                _offset = 0;
            }

            _playbackItem = ServiceLocator.Instance.GetService<ISoundManager>().PlayCutsceneSpeech(SoundId);

            if (_playbackItem == null)
            {
                Debug.LogWarning("Cutscene Speech file '" + SoundId + "' was not found!");
                Done = true;
            }
            else
            {
                var offset = UseSyncronizeOffset ? currentPlayback.Time : 0;
                var playback = currentPlayback;
                // The clip follows the sequence clock: it gets -1 once the sequence is done,
                // otherwise the elapsed time since the offset, read from locals captured here.
                _playbackItem.SetSyncronizer(() => playback.Done ? -1 : playback.Time - offset);
                ServiceLocator.Instance.GetService<ISoundManager>().BlockSfxPlayback(_playbackItem.AudioPlaybackItem);

                Debug.Log("started playback of cutscene speech " + SoundId);
            }

            // With syncing this starts at 0 (e.g. sequence at 12.0, offset 12.0); without it, it
            // is the current sequence time.
            _lastPlaybackTime = currentPlayback.Time - _offset;
            _speeches = GetSpeeches().ToList();
            if (_speeches.Count > 0)
            {
                // With no entries _endtime stays 0, so the first Update with a non-negative time
                // ends the action.
                _endtime = _speeches.Max(s => s.Stop);
            }
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            var currentPlaybackTime = currentPlayback.Time - _offset;

            // Starts are checked in [previous time, current time]; e.g. last 1.0, now 1.5 shows an
            // entry starting at 1.2.
            foreach (var speech in _speeches.Where(s => s.Start >= _lastPlaybackTime && s.Start <= currentPlaybackTime))
            {
                ShowSpeech(speech.Text.Component);
            }

            // The lower bound is exclusive here, so a Stop exactly at the previous time was
            // already handled by the earlier Update.
            foreach (var speech in _speeches.Where(s => s.Stop > _lastPlaybackTime && s.Stop <= currentPlaybackTime))
            {
                RemoveSpeech(speech.Text.Component);
            }

            _lastPlaybackTime = currentPlaybackTime;

            // done when past the end
            if (_lastPlaybackTime >= _endtime)
            {
                RemoveAllTexts();
                Done = true;
            }
        }

        public override void Abort()
        {
            base.Abort();
            RemoveAllTexts();
            _playbackItem.Cancel();
            _clipLogged = false;
        }
        
        private void ShowSpeech(ISpokenTextComponent text)
        {
            if (!_shownSpeeches.Contains(text))
            {
                ServiceLocator.GetService<ISpokenTextView>().ShowSpokenText(text);
                _shownSpeeches.Add(text);
            }
        }

        private void RemoveSpeech(ISpokenTextComponent text)
        {
            if (_shownSpeeches.Contains(text))
            {
                ServiceLocator.GetService<ISpokenTextView>().RemoveSpokenText(text);
                _shownSpeeches.Remove(text);
            }
        }
        
        private void RemoveAllTexts()
        {
            // A copy is iterated because RemoveSpeech removes from the set, and changing a HashSet
            // while enumerating it throws.
            foreach (var text in _shownSpeeches.ToArray())
            {
                RemoveSpeech(text);
            }
        }
    }
}
