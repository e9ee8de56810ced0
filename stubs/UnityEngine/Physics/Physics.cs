// Stand-in for the Unity engine: Physics, answered from the colliders' bounds; triggers fire when bounds overlap.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        // Every layer but "Ignore Raycast", Unity's default for queries.
        private const int DefaultRaycastLayers = ~(1 << 2);

        private static Dictionary<long, Collider[]> _touching = new Dictionary<long, Collider[]>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            var hits = Cast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        /// <summary>
        /// Results come nearest first here; Unity's RaycastAll gives them in no set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return Cast(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers);
        }

        // Hits nearest first; trigger colliders are hit too, as with Unity's default queriesHitTriggers.
        private static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            if (direction.sqrMagnitude == 0f)
            {
                return new RaycastHit[0];
            }
            direction = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var collider in LiveColliders())
            {
                if (((1 << collider.gameObject.layer) & layerMask) == 0)
                {
                    continue;
                }
                float distance;
                Vector3 normal;
                if (collider.IntersectRay(origin, direction, out distance, out normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit(collider, origin + direction * distance, normal, distance));
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static Collider[] LiveColliders()
        {
            return PlayerLoop.Components.OfType<Collider>().Where(c => c.IsLive).ToArray();
        }

        // Called by the player loop after each FixedUpdate.
        // There is no Rigidbody here, so any two overlapping colliders on different objects, one of them a trigger, make a pair.
        // A pair whose collider is disabled, destroyed or deactivated is dropped without OnTriggerExit, as in Unity.
        internal static void Step()
        {
            var colliders = LiveColliders();
            var touching = new Dictionary<long, Collider[]>();
            for (var i = 0; i < colliders.Length; i++)
            {
                var a = colliders[i];
                var aBounds = a.WorldBounds();
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    var b = colliders[j];
                    // Layers are not checked here, while Unity skips pairs whose layers the
                    // collision matrix keeps apart.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && aBounds.Intersects(b.WorldBounds()))
                    {
                        touching[PairKey(a, b)] = new[] { a, b };
                    }
                }
            }
            var previous = _touching;
            _touching = touching;
            foreach (var pair in previous)
            {
                if (!touching.ContainsKey(pair.Key) && pair.Value[0].IsLive && pair.Value[1].IsLive)
                {
                    Send("OnTriggerExit", pair.Value[0], pair.Value[1]);
                }
            }
            // No OnTriggerStay is sent for pairs that stay touching, unlike Unity, which sends it
            // each physics step.
            foreach (var pair in touching)
            {
                if (!previous.ContainsKey(pair.Key))
                {
                    Send("OnTriggerEnter", pair.Value[0], pair.Value[1]);
                }
            }
        }

        private static long PairKey(Collider a, Collider b)
        {
            int first = a.GetInstanceID();
            int second = b.GetInstanceID();
            if (first > second)
            {
                var swap = first;
                first = second;
                second = swap;
            }
            return ((long)first << 32) | (uint)second;
        }

        private static void Send(string message, Collider a, Collider b)
        {
            a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (!b._destroyed && b.gameObject != null)
            {
                b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
