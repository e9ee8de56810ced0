/*
 * Sets a character's obstacle radius as a sequence step, applying Radius to the object's
 * CharacterMovementController and storing it through the identifier's Persistance, then runs the
 * base action's Start.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
    using Scenes;
    using UnityEngine;
    using GameCoreLib;
    using GameCoreLib.Sequence.Actions;

    public class UnityChangeCharacterCollisionAction : ChangeCharacterCollisionAction
    {
        #region Constructors & Publics

        protected override void Start()
        {
            ISceneObjectMap map = ServiceLocator.GetService<ISceneObjectMap>();
            // An id with no map entry gives null, so the next line would throw.
            SceneObjectIdentifier identifier = map.GetAssetRepresentation(SceneObjectId);

            CharacterMovementController controller = identifier.GetComponent<CharacterMovementController>();
            if (controller != null)
            {
                controller.ObstacleRadius = Radius;
                identifier.Persistance.StoreObstacleRadius(Radius);
            }
            else
            {
                Debug.LogError("Could not find CharacterMovementController for " + SceneObjectId);
            }

            // Runs in both branches, so a missing controller is only logged and the base action
            // still proceeds.
            base.Start();
        }


        #endregion

    }
}
