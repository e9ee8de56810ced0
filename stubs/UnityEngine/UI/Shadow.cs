// Stand-in for the Unity engine: Shadow, an effect that draws a Graphic again, offset and tinted; here it keeps its colour and distance.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
        private const float MaxEffectDistance = 600f;

        private Color _effectColor = new Color(0f, 0f, 0f, 0.5f);
        private Vector2 _effectDistance = new Vector2(1f, -1f);

        public Color effectColor
        {
            get { return _effectColor; }
            set { _effectColor = value; }
        }

        public Vector2 effectDistance
        {
            get { return _effectDistance; }
            set
            {
                value.x = Mathf.Clamp(value.x, -MaxEffectDistance, MaxEffectDistance);
                value.y = Mathf.Clamp(value.y, -MaxEffectDistance, MaxEffectDistance);
                _effectDistance = value;
            }
        }
    }
}
