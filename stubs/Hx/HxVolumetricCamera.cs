// Stand-in for Hx Volumetric Lighting: HxVolumetricCamera, a camera's volumetric settings, kept; nothing renders.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class HxVolumetricCamera : MonoBehaviour
{
    public enum Resolution
    {
        Full,
        Half,
        Low
    }

    public Resolution resolution = Resolution.Half;
    public int SampleCount = 4;
    public int DirectionalSampleCount = 8;
    public float transparencyDistance = 50f;
    public HxVolumetricImageEffect callBackImageEffect;
    public HxVolumetricImageEffectOpaque callBackImageEffectOpaque;
}
