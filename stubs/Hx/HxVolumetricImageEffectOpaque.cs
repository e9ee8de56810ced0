// Stand-in for Hx Volumetric Lighting: HxVolumetricImageEffectOpaque, the camera's opaque image effect pass; nothing renders.
using UnityEngine;

public class HxVolumetricImageEffectOpaque : MonoBehaviour
{
}
