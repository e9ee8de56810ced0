/*
 * Drives one float shader property, named by Name, on a per-object copy of its Graphic's material.
 * Before Start, Value reads and writes the serialized _Value; Start swaps in a material copy so
 * later changes affect only this object, then pushes _Value to it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util
{
    [RequireComponent(typeof(Graphic))]
    public class ShaderFloatPropertyChanger : MonoBehaviour
    {
        private bool _initialized = false;

        public string Name;

		[HideInInspector]
		public float _Value;

        public float Value
        {
            get
            {
                if (!_initialized)
                {
                    return _Value;
                }
                return GetComponent<Graphic>().material.GetFloat(this.Name);
            }
            set
            {
                if (!_initialized)
                {
                    _Value = value;
                    return;
                }
                GetComponent<Graphic>().material.SetFloat(this.Name, value);
            }
        }

		void Start ()
        {
            Material copy = Instantiate(GetComponent<Graphic>().material);
            GetComponent<Graphic>().material = copy;
            _initialized = true;
            this.Value = _Value;
        }

        private void OnDidApplyAnimationProperties()
        {
            // Animation clips write _Value directly; this pushes the animated value to the
            // material after each application.
            this.Value = _Value;
        }
    }
}
