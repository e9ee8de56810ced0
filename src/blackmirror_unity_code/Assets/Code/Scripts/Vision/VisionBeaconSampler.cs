/*
 * Shows a vision hotspot's beacon. Activate and Deactivate switch its child components on and off,
 * and Sample sets the tint alpha of its particle material and the impulse system's emission rate
 * from one factor. Start must run before Sample changes the material.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Vision
{
    public class VisionBeaconSampler : MonoBehaviour
    {
        public ParticleSystem ParticleSystem;
        public ParticleSystem ParticleSystemImpulse;
        
        private Material _particleSystemMaterial;
        private Color _color;

        public bool IsActive { get; private set; }

        private ParticleSystem.EmissionModule _emission;
        
        public void Start()
        {
            _particleSystemMaterial = ParticleSystem.GetComponent<ParticleSystemRenderer>().material;
            _color = _particleSystemMaterial.GetColor("_TintColor");
            // The tint is read first, then the material is cloned and assigned, so later alpha
            // writes go only to this clone.
            _particleSystemMaterial = Instantiate(_particleSystemMaterial);
			ParticleSystem.GetComponent<Renderer>().material = _particleSystemMaterial;

            // EmissionModule is a handle onto the particle system, so setting rateOverTime on this
            // stored copy changes the live system.
            _emission = ParticleSystemImpulse.emission;
        }

        public void Activate()
        {
            IsActive = true;
            transform.SetComponentsRecursive(true);
            
            if (ParticleSystemImpulse != null)
            {
	            // One burst particle is emitted each time the beacon turns on.
	            ParticleSystemImpulse.Emit(1);
            }
        }

        public void Deactivate()
        {
            IsActive = false;
            transform.SetComponentsRecursive(false);
        }

		public void Sample(float factor)
		{
		    if (_particleSystemMaterial != null)
		    {
		        _color.a = (factor * 255) / 255f;
		        _particleSystemMaterial.SetColor("_TintColor", (Color) _color);
            }
		    if (ParticleSystemImpulse != null)
		    {
		        _emission.rateOverTime = (ParticleSystem.MinMaxCurve) factor; 
		    }
		}
	}
}
