/*
 * Resets cloth on the named scene object, if the scene object map has one for the id, and then
 * calls the base Start without waiting on the reset.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Sequence.Actions;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    public class UnityResetClothAction : ResetClothAction
    {
        protected override void Start()
        {
            var so = ServiceLocator.GetService<ISceneObjectMap>().GetAssetRepresentation(SceneObjectId);
            if (so != null)
            {
                so.ResetCloth();
            }
            // dont wait
            base.Start();
        }
    }
}
