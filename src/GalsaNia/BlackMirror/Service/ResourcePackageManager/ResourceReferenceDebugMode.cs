/*
 * Debug view page listing every bundle the resource package manager reports as loaded, with each
 * bundle's requesters beneath it, and counting loaded packages per budget name. The title colour
 * is magenta while loading, then green if requested or red if not. Budget counts are rebuilt on
 * each PrintContent call and stored in _description, so Description reports the counts from the
 * latest draw.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Scripts.DebugView;
using GalsaNia.GameCoreLib;
using UnityEngine;

namespace GalsaNia.BlackMirror.ResourceSystem
{
    public class ResourceReferenceDebugMode : AbstractDebugMode
    {
        IResourcePackageManager _manager;
        /// <summary>
        /// Replaced only inside PrintContent, and only when DebugProvider is available, so it stays
        /// empty until then.
        /// </summary>
        string _description = string.Empty;

        public ResourceReferenceDebugMode()
        {
        }

        protected IResourcePackageManager Manager
        {
            get
            {
                if (_manager == null)
                    _manager = ServiceLocator.GetService<IResourcePackageManager>();

                return _manager;
            }
        }

        protected IResourcePackageDebugProvider DebugProvider
        {
            get { return Manager as IResourcePackageDebugProvider; }
        }

        public override string Name { get { return "ResourceReference"; } }
        public override string Description { get { return _description; } }
        public override int Priority { get { return 11; } }
        public override bool BlockInput { get { return false; } }

        public override void PrintContent()
        {
            if (DebugProvider != null)
            {
                // Counts bundles per budget name; bundles without a package are listed but not
                // counted.
                Dictionary<string, int> budget = new Dictionary<string, int>();

                foreach (var data in DebugProvider.GetLoadedPackages())
                {
                    String bundleName = data.Name;
                    if (data.Package != null)
                    {
                        bundleName = data.Package.Name + " (" + data.Package.BudgetName + ")";
                        if (!budget.ContainsKey(data.Package.BudgetName))
                            budget.Add(data.Package.BudgetName, 0);
                        budget[data.Package.BudgetName]++;
                    }

                    GUILayout.Label(bundleName, CreateFontStyle(12, FontStyle.Bold, data.IsDone ? (data.IsRequested ? FontColor.Green : FontColor.Red) : FontColor.Magenta, TextAnchor.UpperLeft));

                    foreach (var d in data.Requesters)
                    {
                        GUILayout.Label(d, CreateFontStyle(10, FontStyle.Normal, FontColor.Normal, TextAnchor.UpperLeft));
                    }
                    GUILayout.Space(10);
                }

                // Each budget becomes one "name: count" line, e.g. two packages in one budget and
                // one in another give lines with counts 2 and 1.
                _description = string.Empty;
                foreach (var kv in budget)
                {
                    _description += kv.Key + ": " + kv.Value + "\n";
                }
            }
        }
    }
}
