/*
 * Checks that the current character walking into and out of a logic trigger runs the sequences
 * named by its on.trigger.Enter and on.trigger.Exit properties, which hide and show a lamp. The
 * objects are built in code with box colliders and identifiers. The scene object map is then
 * rebuilt so it knows them, and David is made the current character before he moves. Each move is
 * followed by ten frames so the physics can report the overlap.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Scenes
{
    public class TriggerTests : IDisposable
    {
        /// <summary>
        /// The sequences' action lists are XML escaped inside a property, and the door's trigger
        /// properties name the sequences by asset id.
        /// </summary>
        private const string Logic = @"<package name=""core"">
  <asset id=""chr_david""><component type=""ContextReciever""/></asset>
  <asset id=""obj_lamp""><component type=""SceneRepresentationComponent""/></asset>
  <asset id=""trg_hall_door""><component type=""TriggerComponent""/><component type=""LogicComponent""/>
    <property name=""on.trigger.Enter"">seq_lamp_off</property><property name=""on.trigger.Exit"">seq_lamp_on</property></asset>
  <asset id=""seq_lamp_off""><component type=""SequenceComponent""/>
    <property name=""Actions"">&lt;actions&gt;&lt;action type=""Visibility"" SceneObjectId=""obj_lamp"" Visibility=""Hide""/&gt;&lt;/actions&gt;</property></asset>
  <asset id=""seq_lamp_on""><component type=""SequenceComponent""/>
    <property name=""Actions"">&lt;actions&gt;&lt;action type=""Visibility"" SceneObjectId=""obj_lamp"" Visibility=""Show""/&gt;&lt;/actions&gt;</property></asset>
</package>";

        private readonly SceneData _data = new SceneData();

        public void Dispose()
        {
            _data.Dispose();
        }

        [Fact]
        public void CurrentCharacterEnteringAndLeavingALogicTriggerSendsItsTriggerEnterAndExit()
        {
            _data.Write("logic/core.xml", Logic);
            _data.Start();
            _data.LoadLogic();
            // David starts at x = -5, outside the door's unit box at the origin; the lamp at (0,
            // 3, 0) is clear of the trigger.
            var david = SceneObject("chr_david", new Vector3(-5f, 0f, 0f));
            var lamp = SceneObject("obj_lamp", new Vector3(0f, 3f, 0f)).gameObject.AddComponent<Renderer>();
            var door = SceneObject("trg_hall_door", Vector3.zero);
            door.GetComponent<BoxCollider>().isTrigger = true;
            door.gameObject.AddComponent<LogicTrigger>();
            // Rebuilt after all identifiers exist, so the map finds these three objects.
            ServiceLocator.GetService<ISceneObjectMap>().Rebuild();
            var game = (DefaultGameControl)ServiceLocator.GetService<IGameControl>();
            var change = game.SetCurrentCharacter(ServiceLocator.GetService<AssetPool>().GetComponentById<IContextReciever>("chr_david"), string.Empty);
            Frames.Until(() => change.IsDone);

            david.transform.position = Vector3.zero;
            Frames.Run(10);
            // Read while David is inside the box: the Enter sequence is expected to have hidden
            // the lamp.
            var litInside = lamp.enabled;
            // At x = 5 he is outside again, so the Exit sequence shows the lamp.
            david.transform.position = new Vector3(5f, 0f, 0f);
            Frames.Run(10);

            Assert.False(litInside);
            Assert.True(lamp.enabled);
        }

        /// <summary>
        /// Every object gets a default unit BoxCollider; only the door's is made a trigger.
        /// </summary>
        private static SceneObjectIdentifier SceneObject(string assetId, Vector3 position)
        {
            var go = new GameObject(assetId);
            go.transform.position = position;
            go.AddComponent<BoxCollider>();
            var identifier = go.AddComponent<SceneObjectIdentifier>();
            identifier.AssetId = assetId;
            return identifier;
        }
    }
}
