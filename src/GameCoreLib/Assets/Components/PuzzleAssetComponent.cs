/*
 * Stores a puzzle's package, prefab and solved flag in its owner's properties and asks the
 * registered puzzle view, if there is one, to show it.
 */
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.GameCoreLib.Assets.Components
{
    public class PuzzleAssetComponent : AssetComponent, IPuzzleAssetComponent
    {
        public string PackageName
        {
            get { return Get("PackageName", string.Empty); }
        }

        public string PrefabName
        {
            get { return Get("PrefabName", string.Empty); }
        }

        public bool Solved
        {
            get { return GetBool("Solved"); }
            // Stored as true or false text, so Solved reads back what was set.
            set { SetBool("Solved", value); }
        }

        public void ShowPuzzle(bool lockPuzzle)
        {
            var view = ServiceLocator.GetService<IPuzzleView>();
            // Without a registered IPuzzleView the call does nothing.
            if (view != null)
            {
                view.SetShownPuzzle(this, lockPuzzle);
            }
        }
    }
}
