/*
 * Component that keeps a default list of camera shots plus named per-location lists, captures
 * shots from its Camera, applies them back and tracks a selection of shots. From that selection it
 * builds new scene objects: either a CameraDirector with a disabled override camera and camera
 * modules chosen by boolean flags, or a BezierSpline through the selected shot positions.
 * CurrentCameraShotListIndex picks which list the add, overwrite and load calls work on, with -1
 * meaning the default CameraShots list. Paired property setters keep the option flags mutually
 * exclusive. It also runs in edit mode, and OnEnable registers the first enabled manager as
 * Instance.
 */
using UnityEngine;
using System.Collections.Generic;

using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    [ExecuteInEditMode]
    public class CameraShotManager : MonoBehaviour {

        public List<CameraShot> CameraShots = new List<CameraShot>();
        public List<CameraShotList> LocationCameraShotLists = new List<CameraShotList>();
        /// <summary>
        /// -1 selects CameraShots; 0 and up select an entry of LocationCameraShotLists. The list
        /// accessors reset a value that is too large to -1.
        /// </summary>
        [HideInInspector]
        public int CurrentCameraShotListIndex = -1;

        public float CameraOffsetY = 1.8f;

        public LayerMask MouseOnCameraLayerMask = new LayerMask();

        /// <summary>
        /// Set by OnEnable only while it is empty.
        /// </summary>
        public static CameraShotManager Instance = null;

        public Camera Camera;

        /// <summary>
        /// Backing fields for UseSceneViewCamera and CameraOnMouseCursor, whose setters keep both
        /// from being true at once.
        /// </summary>
        private bool _sceneViewCamera = false;
        private bool _cameraOnMouseCursor = false;

        [HideInInspector]
        public bool AddCamera = true;

        [HideInInspector]
        public bool AddCameraModulesAsChildren = false;

        /// <summary>
        /// Backing fields for the shot-module choice: the setters allow at most one of the three to
        /// be true, and all three may be false.
        /// </summary>
        private bool _addSimpleCameraShotModule = true;
        private bool _addAdvancedCameraShotModule = false;
        private bool _addCloseupCameraShotModule = false;

        [HideInInspector]
        public bool AddCameraComposer = true;

        /// <summary>
        /// The same pattern for rotation: smooth rotation and camera shake are never both true.
        /// </summary>
        private bool _addSmoothRotationModule = true;
        private bool _addSimpleCameraShakeModule = false;

        /// <summary>
        /// Selected shots in selection order, held by reference and without duplicates; the first
        /// one poses the new director's camera, and the order becomes the spline's point order.
        /// </summary>
        private List<CameraShot> _selectedShots = new List<CameraShot>();

        /// <summary>
        /// Because of ExecuteInEditMode this also runs in the editor; a second manager only logs a
        /// warning and does not replace Instance.
        /// </summary>
        public void OnEnable()
        {
            if (Instance == null)
                Instance = this;
            else if (Instance != this)
                Debug.LogWarning("Warning: Multiple CameraShotManagers in scene.");
        }

        public void AddCameraShot(string name, Camera camera)
        {
            CurrentCameraShotList.Add(new CameraShot(name, camera));
        }

        /// <summary>
        /// Re-captures the manager's Camera into the shot at this index of the current list,
        /// keeping that shot's Name and RotationBounds.
        /// </summary>
        public void OverwriteCameraShot(int index)
        {
            CameraShot shot = CurrentCameraShotList[index];
            CameraShot.LoadFromCamera(Camera, ref shot);
            CurrentCameraShotList[index] = shot;
        }

        public void LoadCameraShot(int index)
        {
            CameraShot.ApplyToCamera(Camera, CurrentCameraShotList[index]);
        }

        public List<CameraShot> CurrentCameraShotList
        {
            get
            {
                // A stale index, for example 3 when only two location lists remain, falls back to
                // -1 and the default list; the fallback is stored, not only used for this read.
                if (CurrentCameraShotListIndex >= LocationCameraShotLists.Count)
                    CurrentCameraShotListIndex = -1;
                return (CurrentCameraShotListIndex == -1) ? CameraShots : LocationCameraShotLists[CurrentCameraShotListIndex].Content;
            }
        }

        public string CurrentCameraShotListName
        {
            get
            {
                if (CurrentCameraShotListIndex >= LocationCameraShotLists.Count)
                    CurrentCameraShotListIndex = -1;

                // The default list always reports the fixed name "default".
                return (CurrentCameraShotListIndex == -1) ? "default" : LocationCameraShotLists[CurrentCameraShotListIndex].Name;
            }
            set
            {
                if (CurrentCameraShotListIndex >= LocationCameraShotLists.Count)
                    CurrentCameraShotListIndex = -1;

                // Renaming is ignored while the default list is current.
                if (CurrentCameraShotListIndex != -1)
                    LocationCameraShotLists[CurrentCameraShotListIndex].Name = value;
            }
        }

        public bool UseSceneViewCamera
        {
            get { return _sceneViewCamera; }
            set 
            {
                _sceneViewCamera = value;
                if (_sceneViewCamera)
                    _cameraOnMouseCursor = false;
            }
        }

        public bool CameraOnMouseCursor 
        {
            get { return _cameraOnMouseCursor; }
            set 
            {
                _cameraOnMouseCursor = value;
                if (_cameraOnMouseCursor)
                    _sceneViewCamera = false;
            }
        }

        public bool AddSimpleCameraShotModule
        {
            get { return _addSimpleCameraShotModule; }
            set 
            {
                _addSimpleCameraShotModule = value;
                if (value)
                {
                    _addAdvancedCameraShotModule = false;
                    _addCloseupCameraShotModule = false;
                }
            }
        }

        public bool AddAdvancedCameraShotModule
        {
            get { return _addAdvancedCameraShotModule; }
            set
            {
                _addAdvancedCameraShotModule = value;
                if (value)
                {
                    _addSimpleCameraShotModule = false;
                    _addCloseupCameraShotModule = false;
                }
            }
        }

        public bool AddCloseupCameraShotModule
        {
            get { return _addCloseupCameraShotModule; }
            set
            {
                _addCloseupCameraShotModule = value;
                if (value)
                {
                    _addSimpleCameraShotModule = false;
                    _addAdvancedCameraShotModule = false;
                }
            }
        }

        public bool AddSmoothRotationModule
        {
            get { return _addSmoothRotationModule; }
            set
            {
                _addSmoothRotationModule = value;
                if (value)
                {
                    _addSimpleCameraShakeModule = false;
                }
            }
        }

        public bool AddSimpleCameraShakeModule
        {
            get { return _addSimpleCameraShakeModule; }
            set
            {
                _addSimpleCameraShakeModule = value;
                if (value)
                {
                    _addSmoothRotationModule = false;
                }
            }
        }

        /// <summary>
        /// Returns the live selection list, so changes the caller makes alter the manager's
        /// selection.
        /// </summary>
        public List<CameraShot> GetSelectedCameraShots()
        {
            return _selectedShots;
        }

        public void ClearSelection()
        {
            _selectedShots.Clear();
        }

        public void AddShotToSelection(CameraShot shot)
        {
            // A shot that is already selected is not added again, so its index stays at its first
            // selection position.
            if (!_selectedShots.Contains(shot))
            {
                _selectedShots.Add(shot);
            }
        }

        public void RemoveShotFromSelection(CameraShot shot)
        {
            _selectedShots.Remove(shot);
        }

        /// <summary>
        /// Position in selection order, or -1 if the shot is not selected.
        /// </summary>
        public int GetSelectionIndex(CameraShot shot)
        {
            return _selectedShots.IndexOf(shot);
        }

        private Camera CreateCamera(GameObject parent)
        {
            GameObject go = new GameObject();
            // worldPositionStays false makes the new camera sit exactly at its parent's transform.
            go.transform.SetParent(parent.transform, false);
            go.name = "Camera";
            Camera camera = go.AddComponent<Camera>();
            return camera;
        }

        /// <summary>
        /// Without a parent, the object is created at the scene root.
        /// </summary>
        private GameObject CreateGameObject(string name, GameObject parent = null)
        {
            GameObject go = new GameObject();
            if (parent != null)
                go.transform.SetParent(parent.transform, false);
            go.name = name;

            return go;
        }

        /// <summary>
        /// Adds T to the director's own object, or to a new child named childGOName when one is
        /// given, and appends it to director.CameraModules, so the modules are listed in the order
        /// CreateCameraDirector adds them.
        /// </summary>
        private T AddCameraModule<T>(CameraDirector director, string childGOName = "") where T : AbstractCameraModule
        {
            GameObject go = director.gameObject;
            if (!string.IsNullOrEmpty(childGOName))
            {
                go = CreateGameObject(childGOName, go);
            }

            T module = go.AddComponent<T>();
            director.CameraModules.Add(module);

            return module;
        }

        /// <summary>
        /// Builds the director in a fixed order: override camera, one shot module, composer, then
        /// smooth rotation or shake; it finishes by deactivating the director.
        /// </summary>
        public GameObject CreateCameraDirector()
        {
            // create Camera Director and CameraModules according to current selection
            GameObject go = CreateGameObject("CameraDirector");
            CameraDirector director = go.AddComponent<CameraDirector>();

            if (AddCamera)
            {
                director.CameraOverride = CreateCamera(go);
                // The override camera starts disabled and, when shots are selected, is posed at
                // the first selected shot.
                director.CameraOverride.enabled = false;

                if (_selectedShots.Count > 0)
                    CameraShot.ApplyToCamera(director.CameraOverride, _selectedShots[0]);
            }

            // At most one branch below can run, because the flag setters keep the three choices
            // exclusive. If none is set, no shot module exists and an added composer links to
            // null.
            BaseCameraShotModule camShotModule = null;
            if (AddSimpleCameraShotModule)
            {
                camShotModule = AddCameraModule<SimpleCameraShotModule>(director, AddCameraModulesAsChildren ? "SimpleCameraShotModule" : string.Empty);
                director.PickingType = PickingType.Character;
            }
            else if (AddAdvancedCameraShotModule)
            {
                camShotModule = AddCameraModule<AdvancedCameraShotModule>(director, AddCameraModulesAsChildren ? "AdvancedCameraShotModule" : string.Empty);
                director.PickingType = PickingType.Character;
            }
            else if (AddCloseupCameraShotModule)
            {
                camShotModule = AddCameraModule<CloseupCameraShotModule>(director, AddCameraModulesAsChildren ? "CloseupCameraShotModule" : string.Empty);
                // The close-up module turns inertia off and uses camera picking, while the other
                // two pick characters.
                camShotModule.Inertia.UseInertia = false;
                director.PickingType = PickingType.Camera;
            }

            if (camShotModule != null)
            {
                // A new list over the same shot objects: later selection changes don't alter the
                // module's list, but edits to a shot are shared.
                camShotModule.CameraShots = new List<CameraShot>(_selectedShots);
            }

            CameraComposerModule camComposer = null;
            if (AddCameraComposer)
            {
                camComposer = AddCameraModule<CameraComposerModule>(director, AddCameraModulesAsChildren ? "CameraComposerModule" : string.Empty);
            }

            if (camComposer != null)
                camComposer.CameraShotModule = camShotModule;

            if (AddSmoothRotationModule)
            {
                AddCameraModule<SmoothRotationModule>(director, AddCameraModulesAsChildren ? "SmoothRotationModule" : string.Empty);
            }

            if (AddSimpleCameraShakeModule)
            {
                AddCameraModule<SimpleCameraShakeModule>(director, AddCameraModulesAsChildren ? "CameraShakeModule" : string.Empty);
            }

            director.Deactivate();

            return go;
        }

        /// <summary>
        /// Each selected shot becomes every third control point, with tangent handles a quarter of
        /// the distance to the neighbouring shots.
        /// </summary>
        public GameObject CreateBezierSpline()
        {
            // create bezier spline according to current shot selection
            GameObject go = CreateGameObject("BezierSpline");
            BezierSpline spline = go.AddComponent<BezierSpline>();

            // The spline object sits one unit above the first shot, and control points are stored
            // relative to it.
            if (_selectedShots.Count > 0)
                go.transform.position = _selectedShots[0].Position + new Vector3(0, 1, 0);

            // set up positions and modes of all control points
            for (int i = 0; i < _selectedShots.Count; i++)
            {
                // The first two shots fill indices 0 and 3 without AddCurve; each shot from the
                // third on calls AddCurve before its index 3*i is written.
                if (i > 1)
                    spline.AddCurve();

                spline.SetControlPoint(3 * i, _selectedShots[i].Position - go.transform.position);
                spline.SetControlPointMode(3 * i, BezierControlPointMode.Aligned);
            }

            // handles describing tangents between two shots:
            // [coming out of first shot]
            // [direction and length of coming out of first shot]
            // [direction and length of second shot (relative to first one's position)]
            // [coming into the second shot]
            // ---> 3 modifiable control points per transition:
            // [direction and length of coming out of first shot]
            // [direction and length of second shot (relative to first one's position)]
            // [coming into the second shot]

            // set up directions and lengths of control points of the first transition if there are at least 2 shots:
            // modify [direction and length of coming out of first shot]
            if (_selectedShots.Count > 1)
            {
                // store position of the first shot as well as the handle vector to the second one
                Vector3 position1 = spline.GetControlPoint(0);
                Vector3 handleVector = spline.GetControlPoint(3);

                // First out-handle: a quarter of the horizontal part of the way to the second
                // shot; from (0,0,0) to (8,4,0) it lands at (2,0,0).
                spline.SetControlPoint(1, position1 + Vector3.ProjectOnPlane(handleVector - position1, Vector3.up) / 4);
            }

            // set up directions and lengths of control points of transition after first and (n-1)'th shot if there are at least 3 shots:
            // modify [direction and length of coming out of i'th shot] and [direction and length of the [i+1]'th shot] for (i in 1 .. n-1)
            for (int i = 1; i < _selectedShots.Count - 1; i++)
            {
                // Store the positions
                Vector3 prevShotPos = spline.GetControlPoint(3*(i-1));
                // Inner shots get handles along the line from the previous to the next shot, the
                // in-handle a quarter of the distance to the previous shot and the out-handle a
                // quarter of the distance to the next; for (0,0,0), (4,0,0) and (12,0,0) they land
                // at (3,0,0) and (6,0,0).
                Vector3 shotPos = spline.GetControlPoint(3*i);
                Vector3 nextShotPos = spline.GetControlPoint(3*(i+1));

                // set the control points accordingly:
                spline.SetControlPoint(3*i-1, shotPos + (prevShotPos-nextShotPos).normalized * Vector3.Distance(prevShotPos, shotPos) / 4);
                spline.SetControlPoint(3*i+1, shotPos + (nextShotPos-prevShotPos).normalized * Vector3.Distance(nextShotPos, shotPos) / 4);
            }

            // set up directions and lengths of control points of the last transition if there are at least 2 shots:
            // modify [direction and length coming into the n'th shot]
            if (_selectedShots.Count > 1)
            {
                // store positions of the second to last and the last shot
                Vector3 positionNm1 = spline.GetControlPoint(3*(_selectedShots.Count-2));
                Vector3 positionLast = spline.GetControlPoint(3*(_selectedShots.Count-1));

                // The last in-handle at index 3(n-1)-1 mirrors the first out-handle; with two
                // shots this is index 2, just before the second shot.
                spline.SetControlPoint(3*(_selectedShots.Count-1)-1, positionLast + Vector3.ProjectOnPlane(positionNm1 - positionLast, Vector3.up) / 4);
            }

            return go;
        }

        /// <summary>
        /// Named shot list for one location; Content starts empty.
        /// </summary>
        [System.Serializable]
        public class CameraShotList
        {
            public string Name;
            public List<CameraShot> Content;

            public CameraShotList(string name)
            {
                Name = name;
                Content = new List<CameraShot>();
            }
        }
    }
}
