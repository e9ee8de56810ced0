using System;

namespace GalsaNia.GameCoreLib.Sequence.Actions
{
    // Turns a sub-object of the scene object by RotX/RotY/RotZ degrees (divided by Fraction when given) over Duration seconds.
    public class RotateAction : SeqAction
    {
        // the progress of the rotation, 0 to 1
        protected float _t;

        public RotateAction()
        {
            Duration = 1f;
        }

        public string SceneObjectId { get; set; }

        public string SubObject { get; set; }

        public float Fraction { get; set; }

        public float RotX { get; set; }

        public float RotY { get; set; }

        public float RotZ { get; set; }

        public float Duration { get; set; }

        protected override void Start()
        {
            _t = 0f;
        }

        public override void Update(float dt)
        {
            _t = Duration > 0f ? Math.Min(1f, _t + dt / Duration) : 1f;
            if (_t >= 1f)
            {
                Done = true;
            }
        }
    }
}
