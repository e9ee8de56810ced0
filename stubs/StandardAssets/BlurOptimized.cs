// Stand-in for Unity Standard Assets image effects: BlurOptimized, a blur that makes its material; nothing renders.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class BlurOptimized : PostEffectsBase
    {
        public Shader blurShader;

        private Material _blurMaterial;

        public override bool CheckResources()
        {
            CheckSupport(false);
            _blurMaterial = CheckShaderAndCreateMaterial(blurShader, _blurMaterial);
            if (!isSupported)
            {
                ReportAutoDisable();
            }
            return isSupported;
        }
    }
}
