/*
 * Passes physics trigger enter and exit events to the ITriggerComponent on the logic asset of the
 * scene object this collider belongs to, but only when the other collider belongs to the character
 * that IGameControl reports as current.
 */
using GalsaNia.GameCoreLib.Assets.Components;
using UnityEngine;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts
{
    [RequireComponent(typeof(Collider))]
    public class LogicTrigger : MonoBehaviour
    {
        private SceneObjectIdentifier _identifier;
        private ITriggerComponent _trigger;
        private IGameControl _control;

        public void Awake()
        {
            // Looks for the identifier on this object and then on its parents, so the collider may
            // sit on a child object.
            _identifier = GetComponent<SceneObjectIdentifier>();
            if (_identifier == null)
                _identifier = GetComponentInParent<SceneObjectIdentifier>();

            _control = ServiceLocator.GetService<IGameControl>();
        }

        void OnTriggerEnter(Collider other)
        {
            // Without an identifier or logic asset the event is ignored.
            if (_identifier == null) return;
            if (_identifier.LogicAsset == null) return;

            // Looked up through parents so a collider on any child of the character counts.
            var otherIdentifier = other.GetComponentInParent<SceneObjectIdentifier>();
            // Other objects that enter the trigger are filtered out by comparing their asset id
            // with the owner id of the current character.
            if (otherIdentifier == null || otherIdentifier.AssetId != _control.CurrentCharacter.Owner.Id) return;

            _identifier.LogicAsset.GetComponent<ITriggerComponent>().Enter();
        }

        void OnTriggerExit(Collider other)
        {
            if (_identifier == null) return;
            if (_identifier.LogicAsset == null) return;

            // Uses the same filter as OnTriggerEnter, so an Exit call only follows a collider that
            // passes it.
            var otherIdentifier = other.GetComponentInParent<SceneObjectIdentifier>();
            if (otherIdentifier == null || otherIdentifier.AssetId != _control.CurrentCharacter.Owner.Id) return;

            _identifier.LogicAsset.GetComponent<ITriggerComponent>().Exit();
        }
    }
}
