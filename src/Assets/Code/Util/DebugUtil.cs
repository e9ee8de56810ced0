/*
 * Collects debug snapshots and works out the active debug mode. CreateSnapshot names a folder
 * after the local time, creates it under the user path's "snapshots" directory, and writes four
 * things into it: a screenshot, a log of active context connections, a zip of asset properties and
 * a copy of the Unity log. It then publishes a message with the folder path and returns the token.
 * AddSnapshotMetadata turns that token back into the same folder through GetSnapshotPath and adds
 * snapshot.xml, so it needs a token returned by CreateSnapshot. GetCurrentDebugMode reads the
 * command line once and caches the result in a static field.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Util;
using Ionic.Zip;

namespace GalsaNia.BlackMirror.Assets.Code.Util
{
    public class DebugUtil
    {
        public enum DebugMode
        {
            Version,
            Development,
            Qa,
            None,
            Editor
        }

        private static DebugMode? _currentDebugMode = null;

        /// <summary>
        /// In the editor this always returns Development and never fills the cache. Otherwise it
        /// parses "-debug &lt;value&gt;" on the first call only. For example, "-debug qa" gives Qa,
        /// while "-debug xyz" or a trailing "-debug" with no value gives None.
        /// </summary>
        public static DebugMode GetCurrentDebugMode ()
        {
            if (Application.isEditor) {
                return DebugMode.Development;
            }
            if (!_currentDebugMode.HasValue) {
                string[] commandLineArgs = System.Environment.GetCommandLineArgs ();
                int debugModeIndex = Array.IndexOf (commandLineArgs, "-debug");
                // The length check makes sure a value follows the flag before the code reads index
                // + 1.
                if (debugModeIndex >= 0 && (commandLineArgs.Length > (debugModeIndex + 1))) {
                    switch (commandLineArgs [debugModeIndex + 1]) {
                        case "dev":
                            _currentDebugMode = DebugMode.Development;
                            break;
                        case "qa":
                            _currentDebugMode = DebugMode.Qa;
                            break;
                        default:
                            _currentDebugMode = DebugMode.None;
                            break;
                    }
                } else {
                    _currentDebugMode = DebugMode.None;
                }
            }
            return _currentDebugMode.Value;
        }

        /// <summary>
        /// The returned token is also the snapshot folder's name, so callers pass it to
        /// AddSnapshotMetadata to attach a description.
        /// </summary>
        public static string CreateSnapshot ()
        {
            // The token has one-second resolution ("yyyy-MM-dd HHmmss"), so two calls within the
            // same second resolve to the same folder.
            string token = GetSnaphotToken ();
            string snapshotPath = GetSnapshotPath (token);

            // create screenshot
            Application.CaptureScreenshot (Path.Combine (snapshotPath, "screenshot.png"));

            // create connection log
            CreateConnectionLog (Path.Combine (snapshotPath, "connections.log"));

            // create game state
            DumpGamestate (Path.Combine (snapshotPath, "gamestate.zip"));

            // copy game log
            string logPath = GetLogPath ();
            // GetLogPath returns an empty string on platforms it does not list, and File.Exists
            // gives false for that, so the copy is skipped.
            if (File.Exists (logPath)) {
                // File.Copy is called without the overwrite flag, so it throws if unity.log
                // already exists in the folder.
                File.Copy (logPath, Path.Combine (snapshotPath, "unity.log"));
            }

            // The message is published only after the files have been written, and it carries the
            // snapshot folder path.
            ServiceLocator.Instance.GetService<IMessageBus> ().Publish (
                new DebugSnapshotCreatedMessage ("no sender", snapshotPath));

            return token;
        }

        /// <summary>
        /// For each active connection component, writes a "[assetId]" header followed by one
        /// indented line per connection, such as " a -&gt; b (enabled: True; passable: False)". A
        /// missing endpoint is printed as NULL. Exceptions are logged and not rethrown, so
        /// CreateSnapshot carries on with its later steps.
        /// </summary>
        private static void CreateConnectionLog (string target)
        {
            try {
                using (StreamWriter writer = File.CreateText (target)) {
                    IEnumerable<IContextConnectionComponent> activeConnectionComponents = 
                        ServiceLocator.GetService<AssetPool>().GetComponents<IContextConnectionComponent> (c => c.IsActive);
                    foreach (IContextConnectionComponent acc in activeConnectionComponents) {
                        writer.WriteLine ("[" + acc.GetAssetId () + "]");
                        foreach (IContextConnection cc in acc.Connections) {
                            string from = cc.From != null ? cc.From.AssetId : "NULL";
                            string to = cc.To != null ? cc.To.AssetId : "NULL";
                            writer.WriteLine (" " + from + " -> " + to + " (enabled: " + cc.Enabled + "; passable: " +
                            cc.Passable + ")");
                        }
                    }
                }
            } catch (Exception exc) {
                Debug.LogException (exc);
            }
        }

        /// <summary>
        /// Writes one zip entry per asset returned by GetAssets(null), named by the asset id and
        /// holding its properties' text. Failures are logged and swallowed, like in
        /// CreateConnectionLog.
        /// </summary>
        private static void DumpGamestate (string filename)
        {
            try {
				ZipFile zipFile = new ZipFile ();

                zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
				
				IEnumerable<Asset> assets = ServiceLocator.GetService<AssetPool> ().GetAssets (null);
				foreach (Asset asset in assets)
				{
					zipFile.AddEntry(asset.Id,asset.Properties.ToString());
				}
				zipFile.Save (filename);
            } catch (Exception exc) {
                Debug.LogException (exc);
            }
        }

        /// <summary>
        /// Builds a "snapshot" XML root that holds a summary node and a labels node, then saves it
        /// as snapshot.xml. GetSnapshotPath creates the folder if it is missing.
        /// </summary>
        public static void AddSnapshotMetadata (string snapshotToken, string description)
        {
            string snapshotPath = GetSnapshotPath (snapshotToken);

            XmlHelper metadata = new XmlHelper ("snapshot");

            metadata.CreateChildNode ("summary").SetText (description);

            IEnumerable<string> labels = GetDefaultSnapshotLabels ();

            XmlHelper labelsNode = metadata.CreateChildNode ("labels");
            foreach (string l in labels) {
                // Empty labels are dropped, for example a context whose asset id is empty.
                if (!string.IsNullOrEmpty (l)) {
                    labelsNode.CreateChildNode ("label").SetText (l);
                }
            }

            metadata.Document.Save (Path.Combine (snapshotPath, "snapshot.xml"));
        }

        /// <summary>
        /// Yields labels lazily: the asset id of each current context, then the platform name, then
        /// the version and build only outside the editor.
        /// </summary>
        private static IEnumerable<string> GetDefaultSnapshotLabels ()
        {
            // current contexts
            foreach (IContextProvider context in ServiceLocator.GetService<IGameControl> ().CurrentContexts) {
                yield return context.GetAssetId ();
            }

            // platform
            yield return Application.platform.ToString ();

            // version and build
            if (!Application.isEditor) {
                string version;
                string build;
                ReadVersion (out version, out build);
                if (!string.IsNullOrEmpty (version)) {
                    yield return "version_" + version;
                }
                if (!string.IsNullOrEmpty (build)) {
                    yield return "build_" + build;
                }
            }
        }

        private static string GetSnaphotToken ()
        {
            return DateTime.Now.ToString ("yyyy-MM-dd HHmmss");
        }

        /// <summary>
        /// Creates the directory on demand, so both snapshot creation and metadata writing can rely
        /// on it existing.
        /// </summary>
        private static string GetSnapshotPath (string token)
        {
            string path = PathUtil.Combine (PathUtil.GetUserPath (), "snapshots", token);
            if (!Directory.Exists (path)) {
                Directory.CreateDirectory (path);
            }
            return path;
        }

        /// <summary>
        /// In the editor this points to Editor.log under local application data. Windows, macOS and
        /// Linux players each get their own player-log location, and every other platform gets an
        /// empty string.
        /// </summary>
        private static string GetLogPath ()
        {
            if (Application.isEditor) {
                return 
                    PathUtil.Combine (
                        System.Environment.GetFolderPath (System.Environment.SpecialFolder.LocalApplicationData), "Unity", "Editor", 
                              "Editor.log");
            }

            switch (Application.platform) {
                case RuntimePlatform.WindowsPlayer:
                    return PathUtil.Combine (Application.dataPath, "output_log.txt");
                case RuntimePlatform.OSXPlayer:
                    string userDirectory = GetUserDirectory ();
                    return PathUtil.Combine (userDirectory, "Library", "Logs", "Unity", "Player.log");
                case RuntimePlatform.LinuxPlayer:
                    return 
                        PathUtil.Combine (GetUserDirectory (), ".config", "unity3d", Application.companyName, 
                                  Application.productName, "Player.log");
                default:
                    return string.Empty;
            }
        }

        private static string GetUserDirectory ()
        {
            return System.Environment.GetFolderPath (System.Environment.SpecialFolder.UserProfile);
        }

        /// <summary>
        /// Takes the text before the first space, splits it on '.', and needs exactly four parts:
        /// the first three form the version and the last is the build. For example, "1.2" or an
        /// empty version text sets both outputs to empty strings.
        /// </summary>
        private static void ReadVersion (out string version, out string build)
        {
            string versionString = ServiceLocator.GetService<IVersionView> ().GetVersion ();
            if (!string.IsNullOrEmpty (versionString)) {
                string firstToken = versionString.Split (' ').FirstOrDefault ();
                if (!string.IsNullOrEmpty (firstToken)) {
                    string[] tokens = firstToken.Split ('.');
                    if (tokens.Length == 4) {
                        version = tokens [0] + "." + tokens [1] + "." + tokens [2];
                        build = tokens [3];
                        return;
                    }
                }
            }

            version = string.Empty;
            build = string.Empty;
        }
    }
}
