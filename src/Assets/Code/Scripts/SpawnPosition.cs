/*
 * Marks a scene point whose position and rotation Apply copies onto another transform, with ids
 * and a tag held alongside.
 */
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    public class SpawnPosition : MonoBehaviour 
    {
        public string SourceContextId;
         
        public string[] AllowedIds;

        public string Tag;

        internal void Apply(Transform transform)
        {
            transform.position = this.transform.position;
            transform.rotation = this.transform.rotation;
        }
    }
}
