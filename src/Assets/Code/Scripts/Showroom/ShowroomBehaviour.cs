/*
 * Runs the showroom scene: it owns a fixed list of modules, draws the active module's GUI, and
 * manages the spawned objects. Modules receive Update every frame. OnGUI draws tab buttons for
 * switching modules, a scrolling column for the active module, and its description on the right.
 * Spawned objects are placed in a grid and kept in a list. Page Up, Page Down and Delete cycle
 * through that list or remove entries, and every selection change refocuses the camera module.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Emotion;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Showroom
{
    public class ShowroomBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Pairs a display name with a light rig object, set up in the inspector.
        /// </summary>
        [System.Serializable]
        public class LightingSetEntry
        {
            public string Name;
            public GameObject LightRig;
        }


        /// <summary>
        /// Order here is the tab order in the GUI.
        /// </summary>
        private List<AbstractShowroomModule> _modules = new List<AbstractShowroomModule>();
        private AbstractShowroomModule _currentModule;
        /// <summary>
        /// Kept apart from the list because SelectObject calls Focus on it directly.
        /// </summary>
        private CameraModule _camera;
        private Vector2 _scrollPos = Vector2.zero;
        private List<GameObject> _objects = new List<GameObject>();
        /// <summary>
        /// Grid slot for the next spawned object, advanced by AddObject.
        /// </summary>
        private Vector3 _nextObjectPosition = Vector3.zero;
        private GameObject _selectedObject;
        public Camera TargetCamera;
        public LightingSetEntry[] LightingSet;

        public GameObject SelectedObject
        {
            get { return _selectedObject; }
        }

        private void Awake()
        {
            // ObjectsModule goes first, so it becomes the starting module below. CameraModule must
            // exist before any object is selected.
            _modules.Add(new ObjectsModule(this));
            _camera = new CameraModule(this);
            _modules.Add(_camera);
            _modules.Add(new AnimationModule(this));
            _modules.Add(new ScreenshoutModule(this));
            _modules.Add(new LightingModule(this));

            _currentModule = _modules.First();
        }

        private void Update()
        {
            // Every module updates each frame, not only the visible one.
            _modules.ForEach(m => m.Update());

            // Page Up moves forward in the list and Page Down moves backward.
            if (UnityEngine.Input.GetKeyDown(KeyCode.PageUp))
            {
                SelectNextObject();
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.PageDown))
            {
                SelectPreviousObject();
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.Delete))
            {
                RemoveCurrentObject();
            }
            //Always keep PPS enabled for the showroom
            PostProcessingBehaviour behaviour = TargetCamera.GetComponent<PostProcessingBehaviour>();
            // Re-enabled every frame, so anything that turns it off is undone on the next Update.
            if (behaviour != null && !behaviour.enabled)
            {
                behaviour.enabled = true;
            }
        }

        /// <summary>
        /// Immediate-mode layout: every Begin call must be matched by its End call in the same
        /// order.
        /// </summary>
        private void OnGUI()
        {
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
            GUILayout.BeginHorizontal();

            // Main
            GUILayout.BeginVertical(GUILayout.Width(500));

            // Modules
            GUILayout.Label("GalsaNia Showroom: " + _currentModule.Name);
            GUILayout.BeginHorizontal();
            foreach (AbstractShowroomModule module in _modules)
            {
                if (GUILayout.Button(module.Name))
                {
                    _currentModule = module;
                }
            }
            GUILayout.EndHorizontal();

            // The scroll position is kept in a field, so the module list keeps its scroll offset
            // between GUI passes.
            _scrollPos = GUILayout.BeginScrollView(_scrollPos);
            _currentModule.LayoutGui();
            GUILayout.EndScrollView();
            GUILayout.EndVertical();
            GUILayout.FlexibleSpace();

            // Right
            GUILayout.BeginVertical(GUILayout.Width(500));
            // Pushes the description to the bottom of the right-hand column.
            GUILayout.FlexibleSpace();
            GUILayout.Label(_currentModule.Description);
            GUILayout.EndVertical();


            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        /// <summary>
        /// Works on a clone, so the source asset is left untouched.
        /// </summary>
        public void AddObject(GameObject obj)
        {
            GameObject go = Object.Instantiate(obj) as GameObject;
            go.transform.position = _nextObjectPosition;
            _objects.Add(go);
            if (go.GetComponent<FacialController>() != null)
            {
                // FacialController is turned off on spawned copies.
                go.GetComponent<FacialController>().enabled = false;
            }

            SelectObject(go);
            
            // Slots step 2 units along x. After an object placed at x = 20, x becomes 22, which
            // exceeds 20, so x resets to 0 and z moves forward 2. This gives 11 objects per row.
            _nextObjectPosition.x += 2.0f;
            if (_nextObjectPosition.x > 10*2.0f)
            {
                _nextObjectPosition.x = 0;
                _nextObjectPosition.z += 2.0f;
            }
        }

        public void SelectObject(GameObject obj)
        {
            _selectedObject = obj;
            _camera.Focus();
        }

        public void SelectNextObject()
        {
            if (_objects.Count == 0)
                return;
            // IndexOf returns -1 when nothing is selected, which turns into index 0 here, so the
            // first object is picked.
            int index = _objects.IndexOf(_selectedObject);
            index++;
            if (index >= _objects.Count)
            {
                index = 0;
            }
            SelectObject(_objects[index]);
        }

        public void SelectPreviousObject()
        {
            if (_objects.Count == 0)
                return;
            // A missing selection gives -1, then -2, which wraps to the last object.
            int index = _objects.IndexOf(_selectedObject);
            index--;
            if (index < 0)
            {
                index = _objects.Count - 1;
            }
            SelectObject(_objects[index]);
        }

        public void RemoveCurrentObject()
        {
            if (_selectedObject != null)
            {
                GameObject current = _selectedObject;
                // With more than one object, the selection moves to the next one before removal.
                // Otherwise it is cleared and the camera is not refocused.
                if (_objects.Count > 1)
                {
                    SelectNextObject();
                }
                else
                {
                    _selectedObject = null;
                }
                _objects.Remove(current);
                // Destroys the spawned clone, not the source asset.
                Object.Destroy(current);
            }
        }

    }
}
