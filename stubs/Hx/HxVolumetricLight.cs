// Stand-in for Hx Volumetric Lighting: HxVolumetricLight, a light's volumetric switch; nothing renders.
using UnityEngine;

public class HxVolumetricLight : MonoBehaviour
{
}
