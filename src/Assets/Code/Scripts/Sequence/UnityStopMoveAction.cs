/*
 * Stops a scene object's character movement. It looks up the object's scene representation, finds
 * its CharacterMovementController and calls StopMovement.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib.Sequence.Actions;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    using UnityEngine;

    public class UnityStopMoveAction : StopMoveAction
    {
        protected override void Start()
        {
            var sceneObjectMap = GameCoreLib.ServiceLocator.GetService<ISceneObjectMap>();
            SceneObjectIdentifier identifier = sceneObjectMap.GetAssetRepresentation(SceneObjectId);

            if (identifier == null)
            {
                Debug.LogError("Could not find SceneObjectIdentifier for " + SceneObjectId);
                // Every path sets Done, so a missing object or controller ends the action at once
                // after logging instead of leaving it pending.
                Done = true;
                return;
            }

            CharacterMovementController controller = identifier.GetComponent<CharacterMovementController>();

            if (controller == null)
            {
                Debug.LogError("Could not find CharacterMovementController for " + SceneObjectId);
                Done = true;
                return;
            }

            controller.StopMovement();
            // The action finishes in the same frame it starts; nothing waits for the character to
            // come to rest.
            Done = true;
        }
    }
}
