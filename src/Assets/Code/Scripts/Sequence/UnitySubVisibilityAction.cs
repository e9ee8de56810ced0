/*
 * Shows or hides a named sub-object of a scene object when the action starts. It resolves the
 * scene object through the scene object map and passes SubObjectId to SetSubObjectVisible.
 */
namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Sequence
{
    using Scenes;
    using GameCoreLib.Sequence.Actions;
    using UnityEngine;

    public class UnitySubVisibilityAction : SubVisibilityAction
    {
        protected override void Start()
        {
            base.Start();
            var sceneObjectMap = GameCoreLib.ServiceLocator.GetService<ISceneObjectMap>();
            SceneObjectIdentifier identifier = sceneObjectMap.GetAssetRepresentation(SceneObjectId);

            if (identifier == null)
            {
                Debug.LogWarning(string.Format("SceneObject with id '{0}' was not found", SceneObjectId));
                // A missing object only logs a warning, and no visibility changes.
                return;
            }

            // Any Visibility value other than Hide or Show changes nothing.
            switch (Visibility)
            {
                case VisibilityMode.Hide:
                    identifier.SetSubObjectVisible(SubObjectId, false);
                    break;
                case VisibilityMode.Show:
                    identifier.SetSubObjectVisible(SubObjectId, true);
                    break;
            }
        }
    }
}
