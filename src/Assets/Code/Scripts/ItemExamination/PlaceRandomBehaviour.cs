/*
 * Teleports a scene object to the position and rotation of a randomly picked point.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
    public class PlaceRandomBehaviour : MonoBehaviour
    {
        public List<Transform> Points = new List<Transform>();

        public void PlaceRandom(SceneObjectIdentifier ident)
        {
            // Integer Random.Range excludes the maximum, so i runs 0..Count-1, and Points needs at
            // least one entry.
            int i = Random.Range(0, Points.Count);
            ident.transform.position = Points[i].transform.position;
            ident.transform.rotation = Points[i].transform.rotation;
        }
    }
}
