// Stand-in for the Unity engine: ParticleSystem, which keeps its module settings; no particle is simulated.
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        private bool _emissionEnabled = true;
        private MinMaxCurve _rateOverTime = 10f;
        private SkinnedMeshRenderer _shapeSkinnedMeshRenderer;

        public struct MinMaxCurve
        {
            private float _constant;

            public MinMaxCurve(float constant)
            {
                _constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // A module is a view of its particle system: setting a property on a copy sets it on the system.
        public struct EmissionModule
        {
            private ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return _system._rateOverTime; }
                set { _system._rateOverTime = value; }
            }
        }

        public struct ShapeModule
        {
            private ParticleSystem _system;

            internal ShapeModule(ParticleSystem system)
            {
                _system = system;
            }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get { return _system._shapeSkinnedMeshRenderer; }
                set { _system._shapeSkinnedMeshRenderer = value; }
            }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        // Played or emitted particles would be simulated and drawn; neither happens here.
        public void Play()
        {
        }

        public void Emit(int count)
        {
        }
    }
}
