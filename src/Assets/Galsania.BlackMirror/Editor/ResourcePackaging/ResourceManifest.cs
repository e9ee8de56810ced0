/*
 * Editor asset describing how resources are split into packages: size budgets per resource type,
 * packages mapped to base folders, scene chunks, and how many packages of a budget a scene may
 * use. Its lookup methods resolve packages by name or asset path and find their budgets. When
 * nothing matches they return null or 0 rather than throwing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalsaNia.BlackMirror.ResourceSystem {
    public class ResourceManifest : ScriptableObject {

        #region FIELDS

        public List<PackageBudget> Budgets;
        public List<PackageMapping> Packages;
        public List<SceneChunk> Scenes;
        public List<AllowedScenePackages> ScenePackages;
        public List<UnityEngine.Object> GlobalAssets;

        #endregion


        #region METHODS

        public PackageBudget GetBudgetByName(string name) {
            return Budgets.Find(b => b.Name == name);
        }

        public PackageMapping GetPackageByAssetPath(string dependency) {
            // Returns the first package whose BaseFolder is a prefix of the path, so list order
            // decides overlaps: a base folder of Assets/A also matches Assets/AB/x.
            return Packages.Find(p => dependency.StartsWith(p.BaseFolder));
        }

        public PackageMapping GetPackageByName(string packageName) {
            for (var i = 0; i < Packages.Count; i++) {
                var p = Packages[i];
                // Accepts the exact name or its lowercase form: a package named Forest matches
                // Forest and forest but not FOREST.
                if (p.Name == packageName || p.LowerName == packageName) {
                    return p;
                }
            }
            return null;
        }

        public string GetEditorPath(string packageName, string type) {
            var package = GetPackageByName(packageName);
            if (package == null) {
                return null;
            }
            var budget = GetBudgetByName(package.BudgetName);
            if (budget == null) {
                return null;
            }
            // Scene budgets keep one subfolder per resource type; for example, base folder
            // Assets/Forest with type Textures is combined into Assets/Forest/Textures using the
            // platform separator. Other budgets use the base folder itself.
            if (budget.Usage == BudgetUsage.Scene) {
                return Path.Combine(package.BaseFolder, type);
            }
            return package.BaseFolder;
        }

        public int GetMaxAllowedBudgets(string name) {
            var ad = ScenePackages.Find(s => s.BudgetName == name);
            if (ad != null) {
                return ad.MaxAllowed;
            }
            // A budget without an entry yields 0.
            return 0;
        }

        public bool HasPackage(string name) {
            // Compares only Name, unlike GetPackageByName, which also accepts the lowercase form.
            return Packages.Any(p => p.Name == name);
        }

        [Serializable]
        public class PackageMapping {
            public string Name;
            public string  BaseFolder;
            public string BudgetName;
            public string[] AllowedDependencies;
            public bool LoadOnBoot;
            private string _lowerName;

            public string LowerName {
                get {
                    // Lowercased with the current culture on first read and cached afterwards.
                    if (_lowerName == null) {
                        _lowerName = Name.ToLower();
                    }
                    return _lowerName;
                }
            }
        }

        [Serializable]
        public class PackageBudget {
            public string Name;
            public List<ResourceTypeBudget> TypeBudgets;
            public BudgetUsage Usage;

            public int GetMaxSize(ResourceType type) {
                var ad = TypeBudgets.Find(e => e.Type == type);
                if (ad != null) {
                    return ad.MaxSize;
                }
                // Types without an entry get a maximum of 0.
                return 0;
            }
        }

        [Serializable]
        public class ResourceTypeBudget {
            public ResourceType Type;
            public int MaxSize;
            
        }

        [Serializable]
        public class SceneChunk {
            public int ChunkId;
            public List<String> Scenes;
        }

        [Serializable]
        public class AllowedScenePackages {
            public string BudgetName;
            public int MaxAllowed;
        }

        public enum BudgetUsage { Scene, Spawn, Type }

        public enum ResourceType { Textures, Meshes, Animations, Sounds, Shader, Other }

        #endregion
    }
}
