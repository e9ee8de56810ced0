/*
 * Sends Message to the named scene object if the scene object map has one for the id; otherwise
 * nothing is sent and nothing is logged.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnitySceneObjectMessageAction : SceneObjectMessageAction
    {
        protected override void Start()
        {
            base.Start();
            var sceneObject = ServiceLocator.GetService<ISceneObjectMap>().GetAssetRepresentation(SceneObjectId);
            if (sceneObject != null)
            {
                sceneObject.SendSceneObjectMessage(Message);
            }
        }
    }
}
