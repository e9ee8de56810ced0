/*
 * Defines serializable style values of several kinds for Unity: an abstract base holds a name and
 * a type tag, and each subclass adds one typed value field. Each subclass constructor writes its
 * own tag, so code holding a StyleProperty can read PropertyType to know which subclass, and so
 * which value type, it has.
 */
using UnityEngine;

namespace Assets.Code.Scripts.UI.Stylesheets
{
    [System.Serializable]
    public abstract class StyleProperty
    {
        public string name;

        /// <summary>
        /// The field target puts SerializeField on the auto-property's backing field, so Unity
        /// serializes the tag while only subclasses can set it.
        /// </summary>
        [field: SerializeField]
        public StylePropertyType PropertyType { get; protected set; }

        /// <summary>
        /// Protected so that only subclasses construct instances, each of which sets PropertyType.
        /// </summary>
        protected StyleProperty() {}

        public void OnEnable()
        {
            
        }
    }

    [System.Serializable]
    public class ColorStyleProperty : StyleProperty
    {
        [SerializeField]
        public Color value;

        public ColorStyleProperty()
        {
            // The tag must match the subclass, since readers use it to choose the downcast.
            this.PropertyType = StylePropertyType.Color;
        }
    }

    [System.Serializable]
    public class IntStyleProperty : StyleProperty
    {
        [SerializeField]
        public int value;

        public IntStyleProperty()
        {
            this.PropertyType = StylePropertyType.Int;
        }
    }

    [System.Serializable]
    public class StringStyleProperty : StyleProperty
    {

        [SerializeField]
        public string value;

        public StringStyleProperty()
        {
            this.PropertyType = StylePropertyType.String;
        }
    }

    [System.Serializable]
    public class FloatStyleProperty : StyleProperty
    {
        [SerializeField]
        public float value;

        public FloatStyleProperty()
        {
            this.PropertyType = StylePropertyType.Float;
        }
    }

    [System.Serializable]
    public class BoolStyleProperty : StyleProperty
    {
        [SerializeField]
        public bool value;

        public BoolStyleProperty()
        {
            this.PropertyType = StylePropertyType.Bool;
        }
    }

    [System.Serializable]
    public class RectStyleProperty : StyleProperty
    {
        [SerializeField]
        public RectOffset value;
        public RectStyleProperty()
        {
            this.PropertyType = StylePropertyType.Rect;
            // RectOffset is a reference type, so it is created here to keep value non-null; it
            // starts with zero on every side.
            this.value = new RectOffset();
        }
    }

    [System.Serializable]
    public class ObjectStyleProperty : StyleProperty
    {
        [SerializeField]
        public Object value;
        public ObjectStyleProperty()
        {
            this.value = new Object();
            this.PropertyType = StylePropertyType.Object;
        }
    }

    [System.Serializable]
    public class Vector2StyleProperty : StyleProperty
    {
        [SerializeField]
        public Vector2 value;
        public Vector2StyleProperty()
        {
            this.value = new Vector2();
            this.PropertyType = StylePropertyType.Vector2;
        }
    }
}
