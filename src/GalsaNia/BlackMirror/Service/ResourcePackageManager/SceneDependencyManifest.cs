/*
 * Maps scene names to the ordered package names read from an XML file of scene elements, each with
 * a name attribute and package children whose text is a package name. FromXml must run before the
 * lookups return anything; until then, or when the file is missing, every scene is unknown.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GalsaNia.GameCoreLib.Util;
using UnityEngine;

namespace GalsaNia.BlackMirror.ResourceSystem
{
    public class SceneDependencies
    {
        Dictionary<string, List<string>> _scenes = new Dictionary<string, List<string>>();

        public SceneDependencies()
        {
        }

        public void FromXml(string filename)
        {
            if (File.Exists(filename))
            {
                using (var file = File.OpenRead(filename))
                {
                    var xml = new XmlHelper(file);
                    foreach (var scene in xml.GetChildNodes("scene"))
                    {
                        var packages = new List<string>();
                        foreach (var package in scene.GetChildNodes("package"))
                        {
                            packages.Add(package.GetText());
                        }

                        // Dictionary.Add throws on a scene name already present, including one
                        // from an earlier FromXml call, since the map is never cleared.
                        _scenes.Add(scene.GetAttribute("name", string.Empty), packages);
                    }
                }
            }
            else
            {
                Debug.Log("dependencies.xml does not exist (" + filename + ")");
            }
        }

        public bool HasScene(string sceneName)
        {
            return _scenes.ContainsKey(sceneName);
        }

        /// <summary>
        /// As an iterator, the lookup runs only when enumerated, and an unknown scene yields an
        /// empty sequence.
        /// </summary>
        public IEnumerable<string> GetRequiredPackagesForLocation(string sceneName)
        {
            if (_scenes.ContainsKey(sceneName))
            {
                foreach (var package in _scenes[sceneName])
                {
                    yield return package;
                }
            }
        }
    }
}
