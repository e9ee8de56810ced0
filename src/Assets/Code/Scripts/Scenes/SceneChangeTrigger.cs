/*
 * Trigger collider that moves the game to a target context when the currently controlled character
 * enters it. Awake resolves the game control and the target context once. OnTriggerEnter then
 * checks that interaction is not blocked, that the entering object is the current character, and
 * that the transition is allowed.
 */
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes
{
    [RequireComponent(typeof(Collider))]
    public class SceneChangeTrigger : MonoBehaviour
    {
        public string TargetContextId;
        public string ContextChangeTag;

        public SceneChangeTrigger()
        {
        }

        private IGameControl _control;
        private IContextProvider _targetContext;
        public void Awake()
        {
            _control = ServiceLocator.GetService<IGameControl>();
            if (_control != null)
            {
                // The target context is looked up only when the game control service exists.
                _targetContext = ServiceLocator.GetService<AssetPool>().GetComponentById<IContextProvider>(TargetContextId);
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            if (_control == null)
            {
                return;
            }

            if (!_control.MayInteract(BlockOperations.TransitionToContext))
            {
                return;
            }

            var id = other.GetComponentInParent<SceneObjectIdentifier>();
            // Other objects, and colliders with no identifier in their parents, are ignored.
            if (id == null || id.AssetId != _control.CurrentCharacter.GetAssetId())
            {
                return;
            }

            if (_control.MayTransitionToContext(_targetContext))
            {
                _control.TransitionToContext(_targetContext, ContextChangeTag);
            }
        }
    }
}
