// Stand-in for the Unity engine: CanvasRenderer, draws a Graphic's mesh; here it keeps the alpha it is given.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private float _alpha = 1f;

        public void SetAlpha(float alpha)
        {
            _alpha = alpha;
        }

        public float GetAlpha()
        {
            return _alpha;
        }
    }
}
