// Stand-in for the Unity engine: Graphic, the base of the UI elements that are drawn, with their colour and material.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material _defaultGraphicMaterial;

        private Material _material;
        private Color _color = Color.white;

        private static Material DefaultGraphicMaterial
        {
            get
            {
                if (_defaultGraphicMaterial == null)
                {
                    _defaultGraphicMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
                }
                return _defaultGraphicMaterial;
            }
        }

        public virtual Color color
        {
            get { return _color; }
            // Unity also marks the vertices for a rebuild when the colour changes; here only the
            // field is set.
            set { _color = value; }
        }

        public virtual Material material
        {
            get { return _material != null ? _material : DefaultGraphicMaterial; }
            set { _material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }
}
