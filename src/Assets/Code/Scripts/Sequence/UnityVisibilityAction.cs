/*
 * Shows or hides a whole scene object when the action starts. It resolves the object through the
 * scene object map and forwards the Persistant flag to SetVisible along with the new state.
 */
using GalsaNia.GameCoreLib.Sequence.Actions;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    using Scenes;
    using UnityEngine;

    public class UnityVisibilityAction : VisibilityAction
    {
        protected override void Start()
        {
            base.Start();
            var sceneObjectMap = GameCoreLib.ServiceLocator.GetService<ISceneObjectMap>();
            SceneObjectIdentifier identifier = sceneObjectMap.GetAssetRepresentation(SceneObjectId);

            if (identifier == null)
            {
                // A missing object only logs a warning and leaves visibility untouched.
                Debug.LogWarning(string.Format("SceneObject with id '{0}' was not found", SceneObjectId));
                return;
            }

            switch (Visibility)
            {
                case VisibilityMode.Hide:
                    identifier.SetVisible(false, Persistant);
                    break;
                case VisibilityMode.Show:
                    identifier.SetVisible(true, Persistant);
                    break;
            }
        }
    }
}
