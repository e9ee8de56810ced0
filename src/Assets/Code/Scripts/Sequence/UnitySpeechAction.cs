/*
 * Runs one line of spoken dialogue inside a sequence. Start resolves the text and its speaker,
 * asks the sound manager to play it at the speaker's interaction point, and sets up a countdown.
 * Update runs that countdown only once playback has finished or was never real audio.
 * CompleteSpeech then releases the facial controller, removes the line from the spoken-text view
 * and marks the action done. Skip and Abort both lead into that same countdown or completion path.
 */
using System.Linq;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.Sequence.Actions;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    using UnityEngine;

    using GalsaNia.Audio;
    using GalsaNia.Emotion;
    using GalsaNia.GameCoreLib.Views;
    using Scenes;

    public class UnitySpeechAction : SpeechAction
    {
        /// <summary>
        /// Seconds left before completing. For real audio this is only the Delay after playback
        /// ends; for dummy playback it is the whole simulated duration.
        /// </summary>
        private float _timeLeft;
        private SpeechPlacbackItem _playback;
        private FacialController _expressions;
        /// <summary>
        /// Makes Skip act only once per run, since Start resets it.
        /// </summary>
        private bool _alreadySkipping;

        protected override void Start()
        {
            _alreadySkipping = false;
            base.Start();
            var map = GameCoreLib.ServiceLocator.GetService<ISceneObjectMap>();
            var sound = GameCoreLib.ServiceLocator.GetService<ISoundManager>();

            var text = Text.Component;
            if (text == null)
            {
                Debug.Log("no speech set for action " + Id);
                Done = true;
                return;
            }

            var spk = text.Speaker.Component;
            if (spk == null)
            {
                Debug.Log("speech " + text.GetAssetId() + " has no valid speaker.");
                Done = true;
                return;
            }

            SceneObjectIdentifier identifier = null;
            // ActorNames holds space-separated aliases. The first alias the scene map knows wins;
            // if none match, identifier stays null and the speech plays without a position.
            foreach (var actorName in spk.ActorNames.Split(' '))
            {
                identifier = map.GetAssetByAlias(actorName);

                if (identifier != null)
                {
                    break;
                }
            }

            _playback = sound.PlaySpeech(identifier != null ? identifier.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.InteractionPoint) : null, text);

            if (_playback.IsDummyPlayback)
            {
                // Simulate a time based on amount of words, skipping spaces
                _timeLeft = Mathf.Max(text.Content.Count(c => c != ' ') * 0.2f, 2f) + Delay;
            }
            else
            {
                _timeLeft = Delay;
            }

            // Lines typed internal, in either capitalisation, never drive a face.
            if (!text.HasType("internal") && !text.HasType("Internal"))
            {
                _expressions = identifier != null ? identifier.GetComponent<FacialController>() : null;

                if (_expressions != null)
                {
                    _expressions.SetCurrentSpeech(_playback.Source);
                }
            }
        }

        public override void Update(float dt)
        {
            // Real audio is waited out first, and the countdown starts only when it reports done.
            if (_playback.IsDummyPlayback || _playback.IsDone)
            {
                _timeLeft -= dt;

                if (_timeLeft <= 0f)
                {
                    CompleteSpeech();
                }
            }
        }

        public override void Skip()
        {
            if (_alreadySkipping)
            {
                return;
            }

            _alreadySkipping = true;
            base.Skip();
            _playback.Cancel();

            // For dummy playback the simulated length is replaced by just Delay, so skipping
            // shortens the wait.
            if (_playback.IsDummyPlayback)
            {
                _timeLeft = Delay;
            }
        }

        private void CompleteSpeech()
        {
            if (_playback.IsDummyPlayback)
            {
                _playback.Cancel();
            }

            if (_expressions != null)
            {
                _expressions.SetCurrentSpeech(null);
            }
            _playback = null;

            GameCoreLib.ServiceLocator.GetService<ISpokenTextView>().RemoveSpokenText(Text.Component);
            Done = true;
        }

        public override void Abort()
        {
            Debug.Log("speech aborted " + Text.AssetId);
            CompleteSpeech();
        }
    }
}
