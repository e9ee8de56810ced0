// Stand-in for the Unity engine: Material, a shader and the property values set on it, kept and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        // A list of serializable entries, so that Instantiate copies the values instead of sharing them.
        private List<Property> _properties = new List<Property>();
        private Shader _shader;

        [Serializable]
        private class Property
        {
            public string Name;
            public object Value;
        }

        public Material(Shader shader)
        {
            _shader = shader;
        }

        public Material(Material source)
        {
            _shader = source._shader;
            name = source.name;
            foreach (var property in source._properties)
            {
                _properties.Add(new Property { Name = property.Name, Value = property.Value });
            }
        }

        public Shader shader
        {
            get { return _shader; }
            set { _shader = value; }
        }

        // The stand-in's shaders are known by name only; each has the one pass every shader has.
        public int passCount
        {
            get { return _shader != null ? 1 : 0; }
        }

        public void SetFloat(string name, float value)
        {
            Set(name, value);
        }

        public float GetFloat(string name)
        {
            var value = Get(name);
            return value is float ? (float)value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            Set(name, value);
        }

        public Color GetColor(string name)
        {
            var value = Get(name);
            return value is Color ? (Color)value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetTexture(string name, Texture value)
        {
            Set(name, value);
        }

        private void Set(string propertyName, object value)
        {
            var property = _properties.Find(p => p.Name == propertyName);
            if (property == null)
            {
                _properties.Add(new Property { Name = propertyName, Value = value });
            }
            else
            {
                property.Value = value;
            }
        }

        private object Get(string propertyName)
        {
            var property = _properties.Find(p => p.Name == propertyName);
            return property == null ? null : property.Value;
        }
    }
}
