// Stand-in for the Unity engine: HorizontalOrVerticalLayoutGroup, a LayoutGroup that puts its children in a row or column with spacing.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        private float _spacing;

        public float spacing
        {
            get { return _spacing; }
            set { _spacing = value; }
        }
    }
}
