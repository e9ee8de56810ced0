// Stand-in for Unity Standard Assets image effects: ColorCorrectionCurves, a colour correction that makes its materials; nothing renders.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class ColorCorrectionCurves : PostEffectsBase
    {
        public Shader simpleColorCorrectionCurvesShader;
        public Shader colorCorrectionCurvesShader;
        public Shader colorCorrectionSelectiveShader;

        private Material _ccMaterial;
        private Material _ccDepthMaterial;
        private Material _selectiveCcMaterial;

        public override bool CheckResources()
        {
            // The Standard Assets class asks for depth support in advanced mode and builds its
            // curve textures here; this stub never asks for depth and builds no textures.
            CheckSupport(false);
            _ccMaterial = CheckShaderAndCreateMaterial(simpleColorCorrectionCurvesShader, _ccMaterial);
            _ccDepthMaterial = CheckShaderAndCreateMaterial(colorCorrectionCurvesShader, _ccDepthMaterial);
            _selectiveCcMaterial = CheckShaderAndCreateMaterial(colorCorrectionSelectiveShader, _selectiveCcMaterial);
            if (!isSupported)
            {
                ReportAutoDisable();
            }
            return isSupported;
        }
    }
}
