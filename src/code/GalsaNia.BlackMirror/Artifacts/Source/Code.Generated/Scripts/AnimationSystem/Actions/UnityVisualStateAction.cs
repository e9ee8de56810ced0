/*
 * Switches a scene object's AutoAnimationController to VisualStateName and keeps the sequence
 * action running until the controller reports back; a missing object or controller logs an error
 * and ends it at once.
 */
using GalsaNia.Animations;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Actions
{
    using GameCoreLib.Sequence.Actions;
    using GameCoreLib.Sequence.Enums;

    public class UnityVisualStateAction : VisualStateAction
    {
        protected override void Start()
        {
            ISceneObjectMap objectMap = ServiceLocator.GetService<ISceneObjectMap>();
            var sceneObjectIdentifier = objectMap.GetAssetRepresentation(SceneObjectId);
            
            if(sceneObjectIdentifier == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
                Done = true;
                return;
            }
            
            var animationController = sceneObjectIdentifier.GetComponent<AutoAnimationController>();

            if(animationController == null)
            {
                Debug.LogError("Could not find AutoAnimationController for " + SceneObjectId);
                Done = true;
                return;
            }

            // Done is set for Success and Failed alike. When the switch plays transition
            // animations, the callback comes with the last of them, so the action waits;
            // ForcePlayback skips transitions and reports at once.
            animationController.SetVisualState(VisualStateName, result => { Done = true; }, ForcePlayback);
        }
    }
}
