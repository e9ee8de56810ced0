using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.GameComponents
{
    // The state of the running vision; the game's system adds what it shows and plays.
    public class DefaultVisionSystem : IVisionSystem
    {
        protected IVisionComponent _currentVision;
        protected float _currentIntensity;
        protected int _foundCount;

        public IVisionComponent CurrentVision
        {
            get { return _currentVision; }
        }

        // The index of the hotspot to find next, -1 without a vision.
        public int CurrentHotspot
        {
            get { return _currentVision == null ? -1 : _foundCount; }
        }

        public float CurrentIntensity
        {
            get { return _currentIntensity; }
        }

        // Makes the vision current: its preview shows until it is started.
        public void PreviewVision(IVisionComponent vision)
        {
            StopVision();
            _currentVision = vision;
        }

        public virtual void SetVisionStartIntensity(float intensity)
        {
            _currentIntensity = intensity;
        }

        public virtual void StartVision()
        {
            if (_currentVision != null)
            {
                _currentVision.Enabled = true;
            }
        }

        public virtual void StopVision(bool keepEffects = false)
        {
            if (_currentVision != null)
            {
                _currentVision.Enabled = false;
                _currentVision = null;
            }
            _foundCount = 0;
            _currentIntensity = 0f;
        }

        public virtual void ResetEffects()
        {
        }

        public virtual void ForceSampleStart(float value)
        {
        }
    }
}
