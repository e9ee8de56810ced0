using System;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Scenes
{
    public class SceneObjectStateTests : IDisposable
    {
        private const string Logic = @"<package name=""core"">
  <asset id=""obj_table""><component type=""SceneRepresentationComponent""/></asset>
  <asset id=""obj_chest""><component type=""SceneRepresentationComponent""/></asset>
  <asset id=""obj_key""><component type=""SceneRepresentationComponent""/></asset>
</package>";

        private readonly SceneData _data = new SceneData();
        private readonly List<GameObject> _scene = new List<GameObject>();

        public void Dispose()
        {
            _data.Dispose();
        }

        [Fact]
        public void VisibilityRotationAndAttachmentAreRestoredWhenTheSceneObjectsAreRebuilt()
        {
            _data.Write("logic/core.xml", Logic);
            _data.Start();
            _data.LoadLogic();
            var map = ServiceLocator.GetService<ISceneObjectMap>();
            var open = Quaternion.Euler(0f, 90f, 0f);
            LoadScene();
            map.Rebuild();
            var chest = map.GetAssetRepresentation("obj_chest");
            chest.SetVisible(false);
            chest.SubObjects[0].Transform.localRotation = open;
            chest.Persistance.StoreSubobjectLocalRotation("lid", open);
            map.GetAssetRepresentation("obj_key").AttachTo(map.GetAssetRepresentation("obj_table").transform.Find("slot"));

            UnloadScene();
            LoadScene();
            map.Rebuild();
            var table = map.GetAssetRepresentation("obj_table");
            table.transform.position = new Vector3(5f, 0f, 5f);
            Frames.Run(1);

            chest = map.GetAssetRepresentation("obj_chest");
            Assert.False(chest.IsVisible);
            Assert.False(chest.GetComponent<Renderer>().enabled);
            Assert.Equal(open, chest.SubObjects[0].Transform.localRotation);
            Assert.Equal(new Vector3(5f, 1f, 5f), map.GetAssetRepresentation("obj_key").transform.position);
        }

        private void LoadScene()
        {
            var table = Add("obj_table", new Vector3(2f, 0f, 0f));
            var slot = new GameObject("slot").transform;
            slot.SetParent(table.transform);
            slot.localPosition = Vector3.up;
            var chest = Add("obj_chest", Vector3.zero);
            chest.gameObject.AddComponent<Renderer>();
            var lid = new GameObject("lid").transform;
            lid.SetParent(chest.transform);
            chest.SubObjects.Add(new SceneObjectIdentifier.SubObject { Name = "lid", Transform = lid });
            Add("obj_key", new Vector3(-3f, 0f, 0f));
        }

        private SceneObjectIdentifier Add(string assetId, Vector3 position)
        {
            var go = new GameObject(assetId);
            go.transform.position = position;
            _scene.Add(go);
            var identifier = go.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = assetId;
            return identifier;
        }

        private void UnloadScene()
        {
            foreach (var go in _scene)
            {
                UnityEngine.Object.Destroy(go);
            }
            _scene.Clear();
            Frames.Run(1);
        }
    }
}
