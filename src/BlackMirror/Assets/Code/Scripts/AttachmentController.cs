using GalsaNia.BlackMirror.Assets.Code.Scripts;
using UnityEngine;using System.Linq;

/// <summary>
/// Use this component to attach gameobject's transform to transform of another gameobject with a SceneObjectIdetifier attached to it.
/// The targeted gameobject needs to be loaded into the scene to be used effectively.
/// </summary>
public class AttachmentController : MonoBehaviour
{
    /// <summary>
    /// Sceneobject identifier that this gameobject will try to follow.
    /// </summary>
    public string TargetSceneObjectId;

    /// <summary>
    /// If null the position of the root of targeted game object's transform will be used.
    /// Otherwise that sceneobjectidentifier's transform of that id will be used for positioning.
    /// </summary>
    public string CustonPositionTag;

    //Root transform of the scene object we will be attached to.
    private Transform _targetTransform;
    
    public void SceneObjectIdentifierInitialized()//top-bottom event message namespace
    {
        SceneObjectIdentifier targetObject = FindObjectsOfType<SceneObjectIdentifier>().Where(ident => ident.AssetId == TargetSceneObjectId).FirstOrDefault();
        if (targetObject != null)
        {
            if (string.IsNullOrEmpty(CustonPositionTag))
                _targetTransform = targetObject.transform; // use default position
            else
                _targetTransform = targetObject.GetPositionByUsage(SceneObjectIdentifier.PositionUsage.Custom, CustonPositionTag); // use custom pposition
        }
    }

    /// <summary>
    /// Set the position of the current game object to the target object position at the end of every frame.
    /// </summary>
    public void LateUpdate()
    {
        if (_targetTransform != null)
        {
            this.transform.position = _targetTransform.position;
            this.transform.rotation = _targetTransform.rotation;
        }
    }

}
