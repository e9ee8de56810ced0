/*
 * Queued debug shapes are drawn in the Unity editor's scene view. Each shape's Draw wraps its own
 * DrawGizmo between Begin and End, which set Gizmos.color to the shape's color and then put the
 * previous color back. GizmoUtil keeps the ordered shape list. When given a name, it creates a
 * GameObject under a shared "Gizmos" parent that survives scene loads; that object's component
 * calls Draw whenever it is selected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Util
{
    public abstract class AbstractGizmo
    {
        /// <summary>
        /// Holds the color saved by Begin, and End reads it back, so it only matters while Color is
        /// set.
        /// </summary>
        protected Color _oldColor;
        /// <summary>
        /// When null, Begin and End leave Gizmos.color alone and the shape uses whatever color is
        /// current.
        /// </summary>
        public Color? Color;

        public abstract void DrawGizmo();

        public virtual void Begin()
        {
            if (Color != null)
            {
                _oldColor = Gizmos.color;
                Gizmos.color = Color.Value;
            }
        }

        public virtual void End()
        {
            if (Color != null)
            {
                Gizmos.color = _oldColor;
            }
        }


        /// <summary>
        /// The order matters: End restores the color that this same Begin saved.
        /// </summary>
        public void Draw()
        {
            Begin();
            DrawGizmo();
            End();
        }
    }


    public class PointGizmo : AbstractGizmo
    {
        protected Vector3 _position;
        protected float _radius;
        protected string _description;


        /// <summary>
        /// The radius defaults to 0.1 world units for the drawn sphere.
        /// </summary>
        public PointGizmo(Vector3 pos, Color color, string description, float radius = 0.1f)
        {
            _position = pos;
            Color = color;
            _radius = radius;
            _description = description;
        }

        public override void DrawGizmo()
        {
            Gizmos.DrawSphere(_position, _radius);
        }
    }

    public class LineGizmo : AbstractGizmo
    {
        protected Vector3 _start;
        protected Vector3 _end;

        public LineGizmo(Vector3 start, Vector3 end, Color color)
        {
            _start = start;
            _end = end;
            Color = color;
        }

        public override void DrawGizmo()
        {
            Gizmos.DrawLine(_start, _end);
        }
    }

    public class TextGizmo : AbstractGizmo
    {
        protected Vector3 _position;
        protected string _text;
        public TextGizmo(Vector3 position, string text, Color color)
        {
            _position = position;
            _text = text;
            Color = color;
        }


        public override void DrawGizmo()
        {

        }
    }

    public class GizmoUtilBehaviour : MonoBehaviour
    {
        GizmoUtil GizmoUtil;

        /// <summary>
        /// Every gizmo object is made a child of a single "Gizmos" root, which is created on first
        /// use.
        /// </summary>
        public static GameObject Create(string name, GizmoUtil gizmoUtil)
        {
            // try to find a common gizmo object, and 
            // if not existing create it and add a persistence controller
            var parent = GameObject.Find("Gizmos");
            if (parent == null)
            {
                parent = new GameObject("Gizmos");
                // Marking the root persistent also keeps all of its gizmo children alive across
                // scene loads.
                DontDestroyOnLoad(parent);
            }
            // create game object for this gizmo
            var go = new GameObject(name);
            // Passing false here keeps the child's local transform as it is, so it ends up at the
            // parent's origin.
            go.transform.SetParent(parent.transform, false);
            var controller = go.AddComponent<GizmoUtilBehaviour>();
            controller.GizmoUtil = gizmoUtil;
            return go;
        }

        public void OnDrawGizmosSelected()
        {
            // This component's GizmoUtil field is set by Create straight after AddComponent.
            GizmoUtil.Draw();
        }
    }

    public class GizmoUtil
    {
        private GameObject _gizmoGO;

        private List<AbstractGizmo> gizmos = new List<AbstractGizmo>();

        /// <summary>
        /// With a null or empty name, no GameObject is made and the caller must call Draw itself.
        /// </summary>
        public GizmoUtil(string gameObjectName = null)
        {
            if (!string.IsNullOrEmpty(gameObjectName))
            {
                _gizmoGO = GizmoUtilBehaviour.Create(gameObjectName, this);
            }
        }

        ~GizmoUtil()
        {
            if (_gizmoGO != null)
                UnityEngine.Object.Destroy(_gizmoGO);
        }

        /// <summary>
        /// Adding the same gizmo twice makes it draw twice.
        /// </summary>
        public void AddGizmo(AbstractGizmo gizmo)
        {
            gizmos.Add(gizmo);
        }

        public void Clear()
        {
            gizmos.Clear();
        }

        /// <summary>
        /// Gizmos draw in the order they were added, and each one restores the color afterwards, so
        /// no color leaks into the next.
        /// </summary>
        public void Draw()
        {
            foreach (var gizmo in gizmos)
            {
                gizmo.Draw();
            }
        }
    }
}
