/*
 * When called, finds the first scene object whose AssetId equals TargetSceneObjectId. It then
 * makes that object's child SkinnedMeshRenderer named "body" the emission shape of
 * TargetParticleSystem. If the target, the particle system or the renderer is missing, nothing
 * changes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using GalsaNia.GameCoreLib.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts;

public class ParticleSystemMeshSetter : MonoBehaviour {

    public string TargetSceneObjectId;
    public ParticleSystem TargetParticleSystem;

    Transform _targetTransform;


    public void SceneObjectIdentifierInitialized() {
        // FindObjectsOfType scans every active identifier in the loaded scenes, so its cost grows
        // with the scene size.
        SceneObjectIdentifier[] idarray = GameObject.FindObjectsOfType<SceneObjectIdentifier>();

        var target = idarray.Where(ident => ident.AssetId == TargetSceneObjectId).FirstOrDefault();
        if (target != null && TargetParticleSystem != null) {

            // Particle system modules write through to their particle system, so setting a field
            // on this local copy takes effect.
            var shape = TargetParticleSystem.shape;

            var target_r = target.GetComponentsInChildren<SkinnedMeshRenderer>().Where(s => s.gameObject.name == "body").FirstOrDefault();
            if (target_r != null) {
                shape.skinnedMeshRenderer = target_r;
            }
        }
    }

}
