/*
 * Debug mode that shows, for the current location and chapter contexts, the resource packages they
 * need and the outgoing connections of every active connection component. PrintContent gets the
 * game control, the context-to-resource mapping, the package manager and the asset pool from the
 * service locator on every call, so the display reflects live state. Connections are filtered to
 * those leaving the current location, and each target's packages are looked up together with the
 * same chapter. Package lines are green when the package is loaded and red when it is not.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Util;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging.DebugView.DebugModes
{
    public class ConnectionMapDebugMode : global::Assets.Code.Scripts.DebugView.AbstractDebugMode
    {
        public ConnectionMapDebugMode()
        {

        }

        public override string Name
        {
            get { return "Connections"; }
        }

        public override string Description
        {
            get { return "Passable and active connections from current context"; }
        }

        public override int Priority
        {
            get { return 10; }
        }

        public override bool BlockInput { get { return false; } }

        public override void PrintContent()
        {
            var control = ServiceLocator.GetService<IGameControl>();
            var mapping = ServiceLocator.GetService<IContextResourceMapping>();
            var packageManager = ServiceLocator.GetService<IResourcePackageManager>();

            // Contexts are matched by layer name; if several contexts share a layer, the first in
            // CurrentContexts is used.
            var location= control.CurrentContexts.FirstOrDefault(ctx => ctx.Layer == "location");
            var chapter = control.CurrentContexts.FirstOrDefault(ctx => ctx.Layer == "chapter");

            // Bold 16-point header that reads as the location id followed by the chapter id in
            // parentheses.
            GUILayout.Label(string.Empty+location.GetAssetId()+" ("+chapter.GetAssetId()+")", CreateFontStyle(16, FontStyle.Bold));

            PrintRequiredPackages(mapping, packageManager, location, chapter);

            GUILayout.Label(string.Empty);

            var component = ServiceLocator.GetService<AssetPool>();
            // Only components whose IsActive is true are visited. Each one gets a bracketed
            // heading even if none of its connections start at the location.
            foreach (IContextConnectionComponent connections in component.GetComponents<IContextConnectionComponent>(c => c.IsActive))
            {
                GUILayout.Label("["+connections.GetAssetId()+"]", CreateFontStyle(15, FontStyle.Bold));

                // Connections with a null From are skipped before From.Component is compared
                // against the current location.
                foreach (var con in connections.Connections.Where( c => c.From != null && c.From.Component == location) )
                {
                    GUILayout.Label(con.To.AssetId+" (enabled: "+con.Enabled+"; passable: "+con.Passable+")", CreateFontStyle(14, FontStyle.Bold, FontColor.Normal));
                    PrintRequiredPackages( mapping, packageManager, con.To.Component, chapter );

                    GUILayout.Label(string.Empty);
                }
            }
        }

        private void PrintRequiredPackages( IContextResourceMapping mapping, IResourcePackageManager manager, IContextProvider location, IContextProvider chapter )
        {
            // Nothing is listed in the editor, so package lines appear only in built players.
            if (UnityEngine.Application.isEditor)
            {
                return;
            }

            // Null ids are dropped, so a context without an id does not stop the lookup for the
            // other one.
            IEnumerable<string> packages = mapping.GetRequiredPackagesForContextIds(new string[] {location.GetAssetId(), chapter.GetAssetId()}.Where(id => id != null).ToArray());
            foreach (string package in packages)
            {
                GUILayout.Label(package, CreateFontStyle(12,FontStyle.Normal,manager.IsPackageLoaded(package)?FontColor.Green:FontColor.Red));
            }
        }
    }
}
