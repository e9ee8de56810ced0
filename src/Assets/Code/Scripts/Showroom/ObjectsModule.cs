/*
 * Draws the showroom's package browser as an immediate-mode GUI. Once the resource package manager
 * is initialized, it lists the budgets from the manifest as toggles. Packages are listed under
 * budgets that are checked, and clicking an unloaded package requests it. For loaded packages,
 * each GameObject asset is shown as a button that spawns a copy through the showroom. Toggle
 * states live in a dictionary keyed by budget name and persist across GUI passes.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Showroom
{
    internal class ObjectsModule : AbstractShowroomModule
    {
        /// <summary>
        /// Read through IsPackageExpanded; names not present count as collapsed.
        /// </summary>
        private Dictionary<string, bool> _expandedPackages = new Dictionary<string, bool>();
        /// <summary>
        /// Budgets not yet present count as checked, so every budget starts visible.
        /// </summary>
        private Dictionary<string, bool> _checkedBudgets = new Dictionary<string, bool>();

        public ObjectsModule(ShowroomBehaviour showroom) : base(showroom)
        {
        }

        /// <summary>
        /// Text shown on this module's tab button in the showroom.
        /// </summary>
        public override string Name
        {
            get { return "Loading"; }
        }

        public override string Description
        {
            get
            {
                return
                    @"In this view you see a list of all packages available in the game. Packages contain models that can be spawned and viewed in the showroom.
Click the name to load a package.
Once a package is loaded all available models are then visible
A click on the model name spawns the model
You can toggle between created models by pressing PAGE UP and PAGE DOWN
You can delete models by pressing DELETE";
            }
        }

        public override void LayoutGui()
        {
            IResourcePackageManager manager = ServiceLocator.GetService<IResourcePackageManager>();
            if (manager == null)
                return;
            if (manager.IsInitialized == false) // Only show when manager is initialized
                return;

            GUILayout.BeginVertical();
            foreach (ResourceManifest.PackageBudget budget in manager.Manifest.Budgets)
            {
                bool changed = GUILayout.Toggle(IsBudgetChecked(budget.Name), budget.Name);
                // The toggle result is written back on every GUI pass, so the dictionary always
                // mirrors the last drawn state.
                _checkedBudgets[budget.Name] = changed;
            }
            // Packages are sorted by budget name and then by package name, so entries of the same
            // budget stay together.
            foreach (ResourceManifest.PackageMapping package in manager.Manifest.Packages.OrderBy(p => p.BudgetName).ThenBy(p => p.Name))
            {
                // Budget
                if (IsBudgetChecked(package.BudgetName) == false)
                    continue;

                GUILayout.BeginHorizontal();
                // Loaded packages are drawn in the normal colour and unloaded ones in the disabled
                // colour. A click requests only packages not yet loaded, passing "showroom" with
                // the request.
                if (GUILayout.Button(package.Name + " (" + package.BudgetName + ")", CreateFontStyle(14, FontStyle.Bold, manager.IsPackageLoaded(package.Name) ? FontColor.Normal : FontColor.Disabled, TextAnchor.MiddleLeft)))
                {
                    if (manager.IsPackageLoaded(package.Name) == false)
                        manager.RequestPackage(package.Name, "showroom");
                }
                GUILayout.EndHorizontal();
                if (manager.IsPackageLoaded(package.Name))
                {
                    GUILayout.BeginVertical();
                    // Assets are sorted by name. Among assets with the same name, the one with
                    // more MonoBehaviour components comes first.
                    foreach (GameObject go in manager.GetAssets<GameObject>(package.Name)
                                                     .OrderBy(go => go.name)
                                                     .ThenByDescending(go => go.GetComponents(typeof (MonoBehaviour)).Count()))
                    {
                        GUILayout.BeginHorizontal();
                        GUILayout.Space(40);
                        if (GUILayout.Button(go.name + GetPostfix(go), CreateFontStyle(15, FontStyle.Normal, FontColor.Normal, TextAnchor.MiddleLeft)))
                        {
                            // Spawns a new instance; the showroom also selects it and focuses the
                            // camera.
                            Showroom.AddObject(go);
                        }
                        GUILayout.EndHorizontal();
                    }
                    GUILayout.EndVertical();
                }
            }
            GUILayout.EndVertical();
        }

        private string GetPostfix(GameObject go)
        {
            // Marks assets that carry an AutoAnimationController.
            if (go.GetComponent<AutoAnimationController>() != null)
                return " (animated)";
            return string.Empty;
        }

        private bool IsPackageExpanded(string name)
        {
            if (_expandedPackages.ContainsKey(name))
                return _expandedPackages[name];
            return false;
        }

        /// <summary>
        /// Defaults to true for budgets never toggled.
        /// </summary>
        private bool IsBudgetChecked(string name)
        {
            if (_checkedBudgets.ContainsKey(name))
                return _checkedBudgets[name];
            return true;
        }
    }
}
