// Stand-in for the Unity engine: Renderer, the materials and shadow settings of something drawn; nothing is drawn, so nothing is visible.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material[] _sharedMaterials = new Material[0];
        private List<Material> _instances = new List<Material>();
        private ShadowCastingMode _shadowCastingMode = ShadowCastingMode.On;
        private bool _receiveShadows = true;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        // The renderer's own copy of its first material, made the first time it is asked for.
        public Material material
        {
            get
            {
                if (_sharedMaterials.Length == 0 || _sharedMaterials[0] == null)
                {
                    return null;
                }
                if (!_instances.Contains(_sharedMaterials[0]))
                {
                    var instance = new Material(_sharedMaterials[0]);
                    instance.name = _sharedMaterials[0].name + " (Instance)";
                    _instances.Add(instance);
                    _sharedMaterials[0] = instance;
                }
                return _sharedMaterials[0];
            }
            set
            {
                if (_sharedMaterials.Length == 0)
                {
                    _sharedMaterials = new Material[1];
                }
                _sharedMaterials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public bool isVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Always false in this stub, since nothing is batched here; Unity gives true for a
        /// renderer that static batching has combined.
        /// </summary>
        public bool isPartOfStaticBatch
        {
            get { return false; }
        }

        public ShadowCastingMode shadowCastingMode
        {
            get { return _shadowCastingMode; }
            set { _shadowCastingMode = value; }
        }

        public bool receiveShadows
        {
            get { return _receiveShadows; }
            set { _receiveShadows = value; }
        }
    }
}
