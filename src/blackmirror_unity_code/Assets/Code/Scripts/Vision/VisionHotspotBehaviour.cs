/*
 * Gives a hotspot's player-distance influence: 1 within MinRange, 0 beyond MaxRange, linear in
 * between.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Vision
{
	public class VisionHotspotBehaviour : MonoBehaviour
	{
		public float MinRange;
		public float MaxRange;
		public VisionBeaconSampler Beacon;

		public float GetPositionInfluence(Vector3 playerPosition)
		{
			return Mathf.InverseLerp(MaxRange, MinRange, (playerPosition - transform.position).magnitude);
		}
	}
}
