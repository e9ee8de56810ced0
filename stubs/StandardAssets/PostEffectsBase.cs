// Stand-in for Unity Standard Assets image effects: PostEffectsBase, which checks an effect's shaders and makes its materials; nothing renders.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class PostEffectsBase : MonoBehaviour
    {
        protected bool isSupported = true;

        private readonly List<Material> _createdMaterials = new List<Material>();

        protected Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
        {
            if (!s)
            {
                Debug.Log("Missing shader in " + ToString());
                enabled = false;
                return null;
            }
            if (s.isSupported && m2Create && m2Create.shader == s)
            {
                return m2Create;
            }
            if (!s.isSupported)
            {
                NotSupported();
                Debug.Log("The shader " + s.ToString() + " on effect " + ToString() + " is not supported on this platform!");
                return null;
            }
            m2Create = new Material(s);
            _createdMaterials.Add(m2Create);
            m2Create.hideFlags = HideFlags.DontSave;
            return m2Create;
        }

        private void OnEnable()
        {
            isSupported = true;
        }

        private void OnDestroy()
        {
            foreach (var material in _createdMaterials)
            {
                Destroy(material);
            }
            _createdMaterials.Clear();
        }

        public virtual bool CheckResources()
        {
            Debug.LogWarning("CheckResources () for " + ToString() + " should be overwritten.");
            return isSupported;
        }

        protected void Start()
        {
            CheckResources();
        }

        // The graphics device here takes every image effect, with or without depth.
        protected bool CheckSupport(bool needDepth)
        {
            // Unlike Standard Assets, whose CheckSupport turns on the camera's depth texture mode
            // when needDepth is true, this stub leaves the camera untouched.
            isSupported = true;
            return true;
        }

        protected void ReportAutoDisable()
        {
            Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
        }

        protected void NotSupported()
        {
            enabled = false;
            isSupported = false;
        }
    }
}
