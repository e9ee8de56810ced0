/*
 * Provides extension helpers that switch a hierarchy's runtime components on or off and that
 * search or describe transforms. SetComponentsRecursive walks children before their parent and
 * passes each object to SetComponents, which flips each recognised component type present. The
 * lookup helpers search pre-order, depth-first, and return the first match or null.
 */
using System;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Effects;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util.ConditionalBehaviours;
using UnityEngine;
using UnityEngine.AI;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
    public static class GameObjectUtil
    {
        /// <summary>
        /// A child carrying EnableBehaviour is skipped with its whole subtree, while the starting
        /// transform itself is always switched. ignoreTransforms is only compared against direct
        /// children of the first call, because the recursive call does not pass it on.
        /// </summary>
        public static void SetComponentsRecursive(this Transform parent, bool status, Transform[] ignoreTransforms = null)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                // filter out the objects / children / transforms what don't want to be changed
                if (child.GetComponent<EnableBehaviour>() != null) continue;
                if (ignoreTransforms != null && ignoreTransforms.Contains(child)) continue;

                SetComponentsRecursive(child, status);
            }
            SetComponents(parent.gameObject, status);
        }

        public static void SetComponents(GameObject go, bool status)
        {
            // A Renderer on a particle object is left as is; its particles are controlled through
            // emission below.
            if (go.GetComponent<Renderer>() != null && go.GetComponent<ParticleSystem>() == null)
                go.GetComponent<Renderer>().enabled = status;
            if (go.GetComponent<SkinnedMeshRenderer>() != null)
                go.GetComponent<SkinnedMeshRenderer>().enabled = status;
            if (go.GetComponent<Light>() != null)
                go.GetComponent<Light>().enabled = status;
            if (go.GetComponent<HxVolumetricLight>() != null)
                go.GetComponent<HxVolumetricLight>().enabled = status;
            if (go.GetComponent<Decal>() != null)
                go.GetComponent<Decal>().enabled = status;
            if (go.GetComponent<ParticleSystem>() != null)
            {
                var ps = go.GetComponent<ParticleSystem>();
                var emission = ps.emission;
                // Only emission is toggled and Play runs either way, so switching off stops new
                // particles while live ones keep simulating.
                emission.enabled = status;
                ps.Play();
            }
            if (go.GetComponent<NavMeshObstacle>() != null)
                go.GetComponent<NavMeshObstacle>().enabled = status;
            if (go.GetComponent<AudioSource>() != null)
                go.GetComponent<AudioSource>().enabled = status;
            if (go.GetComponent<CharacterMovementController>() != null)
                go.GetComponent<CharacterMovementController>().IsObstacle = status;
            if (go.GetComponent<Animation>() != null)
            {
                var anim = go.GetComponent<Animation>();
                anim.enabled = status;
                // Enabling restarts the default clip and stops any others, and disabling stops it;
                // both need anim.clip to be set.
                if (status)
                    anim.Play(anim.clip.name, PlayMode.StopAll);
                else
                    anim.Stop(anim.clip.name);
            }
            if (go.GetComponent<EffectTrigger>() != null)
                go.GetComponent<EffectTrigger>().enabled = status;
            if (go.GetComponent<Terrain>() != null)
                go.GetComponent<Terrain>().enabled = status;

            // Fetching by interface type gives every component implementing ISceneObjectBehaviour
            // the status, not just the first.
            foreach (var controllable in go.GetComponents(typeof(ISceneObjectBehaviour)))
                ((ISceneObjectBehaviour)controllable).SetStatus(status);

            if (go.GetComponent<CameraRegion>() != null)
                go.GetComponent<CameraRegion>().Active = status;
        }

        /// <summary>
        /// Recurses to the root, so Handle under Door under Root yields Root/Door/Handle.
        /// </summary>
        public static string GetPath(GameObject go)
        {
            return go.transform.parent == null
                ? go.name
                : GetPath(go.transform.parent.gameObject) + "/" + go.name;
        }

        /// <summary>
        /// Checks the transform itself before its children in order, so the first tagged match
        /// depth-first wins.
        /// </summary>
        public static Transform GetByTag(Transform transform, string tagName)
        {
            if (transform.CompareTag(tagName))
                return transform;
            
            foreach (Transform child in transform)
            {
                var tmp = GetByTag(child, tagName);
                if (tmp != null)
                    return tmp;
            }
            return null;
        }

        public static Transform GetByName(this Transform transform, string name, bool allowPostfix = false)
        {
            if (allowPostfix)
            {
                // With allowPostfix, either name being a prefix of the other counts: searching
                // Door matches Door_01, and searching Door_01 matches Door.
                if (transform.name.StartsWith(name) || name.StartsWith(transform.name))
                    return transform;
            }
            if (transform.name == name)
                return transform;
            foreach (Transform child in transform)
            {
                var tmp = GetByName(child, name, allowPostfix);
                if (tmp != null)
                    return tmp;
            }
            return null;
        }

        public static bool IsRendererVisibleRecursive(Transform transform)
        {
            // Includes the object itself but, by default, only active objects; isVisible is true
            // when any camera renders the renderer.
            Renderer[] rs = transform.gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in rs)
            {
                if (r.isVisible) return true;
            }
            return false;
        }
    }
}
