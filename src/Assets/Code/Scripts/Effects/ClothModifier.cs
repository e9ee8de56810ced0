/*
 * Scene-object message receiver that lists four cloth events and reacts to them. Two of them
 * switch gravity on every Cloth in this object's hierarchy, and two set the reset flag on the
 * SceneObjectIdentifier of the same object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Effects
{
    public class ClothModifier : MonoBehaviour, ISceneObjectMessageReciever
    {
        public IEnumerable<string> AvailableEvents
        {
            get
            {
                yield return "cloth_disable_gravity";
                yield return "cloth_enable_gravity";

                yield return "cloth_disable_reset";
                yield return "cloth_enable_reset";
            }
        }

        public void SendSceneObjectMessage(string msg)
        {
            // Any message not listed in AvailableEvents is ignored.
            switch (msg)
            {
                case "cloth_disable_gravity":
                    SetGravity(false);
                    break;

                case "cloth_enable_gravity":
                    SetGravity(true);
                    break;

                case "cloth_disable_reset":
                    // The reset cases require a SceneObjectIdentifier on the same GameObject.
                    GetComponent<SceneObjectIdentifier>().DoClothReset = false;
                    break;

                case "cloth_enable_reset":
                    GetComponent<SceneObjectIdentifier>().DoClothReset = true;
                    break;

                default:
                    break;
            }
        }

        private void SetGravity(bool enabled)
        {
            // GetComponentsInChildren includes this object itself and, by default, only active
            // children.
            foreach (Cloth cloth in GetComponentsInChildren<Cloth>())
            {
                cloth.useGravity = enabled;
            }
        }

    }
}
