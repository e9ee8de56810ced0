using GalsaNia.Animations.Config;
using UnityEngine;

namespace GalsaNia.Animations
{
    /// <summary>
    /// tracks one animation through Loading or Ready, then Playing, then Done; Clip stays null
    /// until the state leaves Loading.
    /// </summary>
    public class AutoAnimationPlaybackItem
    {
        /// <summary>
        /// the configuration of the animation to play
        /// </summary>
        private AutoAnimationAnimConfig _config;

        /// <summary>
        /// the animation clip to play
        /// </summary>
        private AnimationClip _clip;

        /// <summary>
        /// the current context
        /// </summary>
        private IAnimationPlaybackContext _context;

        /// <summary>
        /// the call complete callback
        /// </summary>
        private AnimationCompleteCallback _callback;

        /// <summary>
        /// the current state of playback
        /// </summary>
        private AutoAnimationPlaybackState _state;

        /// <summary>
        /// initializes a new instance of the <see cref="AutoAnimationPlaybackItem"/> class.
        /// </summary>
        internal AutoAnimationPlaybackItem(AutoAnimationAnimConfig config, IAnimationPlaybackContext context, IAnimationResourceProvider provider, AnimationCompleteCallback callback)
        {
            _config = config;
            _context = context;
            _callback = callback;

            // a clip the provider already holds is taken at once; otherwise OnLoadComplete later
            // supplies the clip and switches to Ready.
            if (provider.HasAnimation(config))
            {
                _state = AutoAnimationPlaybackState.Ready;
                _clip = provider.GetAnimation(config);
            }
            else
            {
                // Loading is set before the request so that a load finishing inside
                // LoadAnimationAsync leaves the item Ready instead of being overwritten
                // afterwards.
                _state = AutoAnimationPlaybackState.Loading;
                provider.LoadAnimationAsync(config, this.OnLoadComplete);
            }
        }

        /// <summary>
        /// gets the animation configuration item to play
        /// </summary>
        public AutoAnimationAnimConfig Config
        {
            get { return _config; }
        }

        /// <summary>
        /// gets the animation clip to play
        /// </summary>
        public AnimationClip Clip
        {
            get { return _clip; }
        }

        /// <summary>
        /// gets the current state of playback
        /// </summary>
        public AutoAnimationPlaybackState State
        {
            get { return _state; }
        }

        /// <summary>
        /// gets the asyncronous compelete callback
        /// </summary>
        public AnimationCompleteCallback Callback
        {
            get { return _callback; }
        }

        /// <summary>
        /// gets or sets a value indicating whether this visualclip is for forced playback
        /// </summary>
        /// <value><c>true</c> if forced playback; otherwise, <c>false</c>.</value>
        public bool ForcedPlayback { get; set; }

        /// <summary>
        /// is the playback able to be interrupted
        /// </summary>
        public bool Abortable
        {
            get { return _config.Abortable; }
        }

        /// <summary>
        /// called when a pending animation is now completely loaded
        /// </summary>
        private void OnLoadComplete(AnimationClip clip )
        {
            _state = AutoAnimationPlaybackState.Ready;
            _clip = clip;
        }

        /// <summary>
        /// starts the playback
        /// </summary>
        public void Start()
        {
            // sets Playing whatever the current state is, so callers decide whether the clip is
            // ready.
            _state = AutoAnimationPlaybackState.Playing;
            _context.AnimationStarted(this);
        }

        /// <summary>
        /// aborts the playback
        /// </summary>
        public void Abort()
        {
            // the Done guard makes the callback fire at most once, whichever of Abort or Complete
            // comes first; later calls change nothing.
            if (_state != AutoAnimationPlaybackState.Done)
            {
                _state = AutoAnimationPlaybackState.Done;
                if (_callback != null) _callback(AnimationResult.Aborted);
            }
        }

        /// <summary>
        /// called when the current animation has complete
        /// </summary>
        public void Complete()
        {
            if (_state != AutoAnimationPlaybackState.Done)
            {
                _state = AutoAnimationPlaybackState.Done;
                if (_callback != null) _callback(AnimationResult.Success);
            }
            // the context is told the animation is done even when the item was already Done, for
            // example after Abort.
            _context.AnimationDone(this);
        }
    }
}
