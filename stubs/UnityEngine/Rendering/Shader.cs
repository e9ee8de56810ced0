// Stand-in for the Unity engine: Shader, engine content known here by its name only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        // Shaders are engine content: Find answers with the one named Shader object for that name.
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            lock (_found)
            {
                Shader shader;
                if (!_found.TryGetValue(name, out shader) || shader == null)
                {
                    shader = new Shader { name = name };
                    _found[name] = shader;
                }
                return shader;
            }
        }

        public bool isSupported
        {
            get { return true; }
        }
    }
}
