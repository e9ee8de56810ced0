/*
 * Builds camera directors and camera regions for tests. The single-id Director overload wraps its
 * id in an array and calls the array overload. That overload fills the director while its object
 * is inactive, with a child camera as override, the location ids, the picking type and any
 * modules. Region adds a 4-unit box trigger carrying a camera id.
 */
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using UnityEngine;

namespace BlackMirror.Tests.Cameras
{
    // Builds the camera objects a location scene holds.
    public static class CameraScene
    {
        public static CameraDirector Director(string locationId, PickingType pickingType, params AbstractCameraModule[] modules)
        {
            return Director(new[] { locationId }, pickingType, modules);
        }

        // The director registers itself when it wakes, so it is filled in while its object is inactive.
        public static CameraDirector Director(string[] locationIds, PickingType pickingType, params AbstractCameraModule[] modules)
        {
            // The name uses the first id, so an empty array throws here.
            var go = new GameObject("CameraDirector " + locationIds[0]);
            go.SetActive(false);
            var camera = new GameObject("Camera");
            // With worldPositionStays false the camera sits at the director's origin.
            camera.transform.SetParent(go.transform, false);
            var director = go.AddComponent<CameraDirector>();
            director.CameraOverride = camera.AddComponent<UnityEngine.Camera>();
            // AddRange appends the ids in the given order.
            director.LocationIds.AddRange(locationIds);
            director.PickingType = pickingType;
            // Modules are added before activation, so the director has them when it wakes.
            director.CameraModules.AddRange(modules);
            go.SetActive(true);
            return director;
        }

        public static CameraRegion Region(string cameraId, Vector3 position)
        {
            var go = new GameObject("CameraRegion " + cameraId);
            go.transform.position = position;
            var region = go.AddComponent<CameraRegion>();
            region.CameraId = cameraId;
            var trigger = go.AddComponent<BoxCollider>();
            // Four units per side, so a region covers ±2 around its position.
            trigger.size = new Vector3(4f, 4f, 4f);
            // As a trigger it raises enter and exit events without blocking the player.
            trigger.isTrigger = true;
            return region;
        }
    }
}
