// Stand-in for Hx Volumetric Lighting: HxVolumetricImageEffect, the camera's image effect pass; nothing renders.
using UnityEngine;

public class HxVolumetricImageEffect : MonoBehaviour
{
}
