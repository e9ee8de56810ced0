using UnityEngine;

namespace Assets.Code.Scripts.DebugView
{
    /// <summary>
    /// Debug Modes should extend from this.
    /// Options can be added in FillOptions. Those are options for the user to select, where only one can be selected from a group at a time.
    /// </summary>
    public abstract class AbstractOptionsDebugMode : AbstractDebugMode
    {
        /// <summary>
        /// This is the method where available options need to be added.
        /// </summary>
        /// <param name="options">Add the available options to this collection.</param>
        protected abstract void FillOptions(OptionsCollection options);

        OptionsCollection _options;

        public AbstractOptionsDebugMode()
        {
            _options = new OptionsCollection();
            // This runs in the base constructor, before any subclass constructor body. Fields set
            // there are still default, so FillOptions sees them unset.
            FillOptions(_options);
        }

        public string CurrentGroup { get { return _options.CurrentGroup; } }

        /// <summary>
        /// Clears all options and recalls FillOptions.
        /// </summary>
        public void RebuildOptions()
        {
            _options.Clear();
            FillOptions(_options);
        }

        public override void Update(bool viewEnabled)
        {
            base.Update(viewEnabled);

            // The first active, enabled frame only sets the flag. Options get updates from the
            // next frame on.
            if (_active && viewEnabled && !_firstFrame)
            {
                _firstFrame = true;
            }
            else if (_active && viewEnabled && _firstFrame)
            {
                _options.Update();
            }

            // The flag is reset only when inactive, so each activation skips one frame again.
            // Disabling the view alone keeps the flag.
            if (!_active)
            {
                _firstFrame = false;
            }
        }

        private bool _firstFrame;

        public override void PrintContent()
        {
            _options.PrintContent();
        }
    }
}
