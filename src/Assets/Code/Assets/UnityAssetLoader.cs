/*
 * Reloads an asset from its file whenever the message bus reports that asset as saved. The
 * constructor subscribes the handler, which opens the file for the saved content and passes the
 * stream to the asset serializer from the service locator.
 */
using System;
using System.IO;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Serialization;
using GalsaNia.GameCoreLib.Messages;
using GalsaNia.GameCoreLib.Util;
using GalsaNia.StateChart.Engine;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Assets
{
    public class UnityAssetLoader : DefaultAssetLoader
    {
        public UnityAssetLoader(AssetPool pool, IMessageBus bus, IDataBindingFactory bindingFactory) : base(pool, bus, bindingFactory)
        {
            bus.Subscribe<AssetSavedMessage>(OnAssetSaved);
        }

        private void OnAssetSaved(AssetSavedMessage msg)
        {
            Debug.Log("Asset was saved im kAPE2: " + msg.AssetId);
            // FileMode.Open throws if the file is missing, and the using block disposes the stream
            // even when reloading throws.
            using (var fs = File.Open(AssetUtility.GetFilename(msg.Content), FileMode.Open))
            {
                ServiceLocator.GetService<IAssetSerializer>().ReloadAsset(msg.Content, fs);
                fs.Close();
            }
        }
    }
}
