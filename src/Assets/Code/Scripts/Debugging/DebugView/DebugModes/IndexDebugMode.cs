/*
 * Index mode that offers one option for each other mode in the view; choosing an option calls
 * SetMode on the view with that mode.
 */
using UnityEngine;

namespace Assets.Code.Scripts.DebugView.DebugModes
{
    public class IndexDebugMode : AbstractOptionsDebugMode
    {
        DebugView _view;

        public IndexDebugMode(DebugView view)
        {
            _view = view;
        }

        public override string Name
        {
            get { return "Index"; }
        }

        public override string Description
        {
            get { return string.Empty; }
        }

        public override int Priority
        {
            get { return -1; }
        }

        public override bool BlockInput { get { return true; } }

        protected override void FillOptions(OptionsCollection options)
        {
            // The base constructor calls FillOptions before this constructor assigns _view, so the
            // first fill adds nothing. Options appear only after RebuildOptions is called.
            if (_view != null && _view.Modes != null)
            {
                foreach (AbstractDebugMode mode in _view.Modes)
                {
                    // Skipping itself keeps the index from listing a switch to itself.
                    if (mode == this)
                    {
                        continue;
                    }

                    // The copy to a local gives each lambda its own mode to pass to SetMode.
                    AbstractDebugMode localMode = mode;
                    options.AddOption(mode.Name, () => { _view.SetMode(localMode); });
                }
            }
        }
    }
}
