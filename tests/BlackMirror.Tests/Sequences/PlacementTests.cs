/*
 * Plays one sequence of placement, visibility, cloth and rotation actions on props and a
 * character. It checks each action's effect both in the scene and in the asset pool's records.
 * Props and their targets are created and identified first. A cloth is fitted to David before the
 * sequence starts. The test waits for the cloth to be disabled mid-sequence, then for the sequence
 * to end. Asserts distinguish persistent hiding, which also changes the asset's Visible, from
 * non-persistent hiding, which only changes the scene.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Effects;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Sequences
{
    public class PlacementTests : IDisposable
    {
        /// <summary>
        /// The first message disables cloth resets, and ResetCloth near the end brings the cloth
        /// back.
        /// </summary>
        private const string Actions = @"
<action type=""SceneObjectMessage"" SceneObjectId=""chr_david"" Message=""cloth_disable_reset""/>
<action type=""Place"" SceneObjectId=""obj_vase"" TargetId=""pos_table""/>
<action type=""PlaceRandom"" SceneObjectId=""obj_cup"" TargetId=""pos_shelf""/>
<action type=""PlaceAtAnimo"" SceneObjectId=""chr_david"" AnimationName=""sit_down""/>
<action type=""PlaceAtAnimo"" SceneObjectId=""chr_david"" AnimationName=""wave""/>
<action type=""Visibility"" SceneObjectId=""obj_vase"" Visibility=""Hide""/>
<action type=""Visibility"" SceneObjectId=""obj_cup"" Visibility=""Hide"" Persistant=""false""/>
<action type=""SubVisibility"" SceneObjectId=""obj_door"" SubObjectId=""handle"" Visibility=""Hide""/>
<action type=""ResetCloth"" SceneObjectId=""chr_david""/>
<action type=""Rotate"" SceneObjectId=""obj_door"" SubObject=""leaf"" RotY=""90"" Fraction=""2"" Duration=""0.5""/>";

        /// <summary>
        /// Only the three props get scene representations, so only their visibility is recorded in
        /// the pool.
        /// </summary>
        private readonly SequenceStage _stage = new SequenceStage(
            SequenceStage.Sequence("seq_tidy", Actions)
            + "<asset id=\"obj_vase\"><component type=\"SceneRepresentationComponent\"/></asset>"
            + "<asset id=\"obj_cup\"><component type=\"SceneRepresentationComponent\"/></asset>"
            + "<asset id=\"obj_door\"><component type=\"SceneRepresentationComponent\"/></asset>");

        public void Dispose()
        {
            _stage.Dispose();
        }

        [Fact]
        public void PlacementAndVisibilityActionsPlaceShowAndTurnTheSceneObjects()
        {
            _stage.LoadLogic();
            var vase = Scenery.Prop("obj_vase", new Vector3(0f, 0f, 0f));
            var cup = Scenery.Prop("obj_cup", new Vector3(1f, 0f, 0f));
            var door = Scenery.Prop("obj_door", new Vector3(5f, 0f, 0f));
            var leaf = Scenery.SubObject(door, "leaf");
            var handle = Scenery.SubObject(door, "handle");
            var table = Scenery.Prop("pos_table", new Vector3(3f, 1f, 2f));
            table.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
            var shelf = Scenery.Prop("pos_shelf", new Vector3(-3f, 0f, 0f));
            var spot = new GameObject("spot").transform;
            spot.position = new Vector3(-3f, 2f, 1f);
            // With one point in the list, PlaceRandom's choice is fixed, and the cup must land on
            // spot.
            shelf.gameObject.AddComponent<PlaceRandomBehaviour>().Points.Add(spot);
            var seat = Quaternion.Euler(0f, 90f, 0f);
            var character = Scenery.Character("chr_david", Vector3.zero, Scenery.Animation("sit_down", new Vector3(2f, 0f, 4f), seat), Scenery.Animation("wave"));
            var cloth = Scenery.Cloth(character);
            character.AddComponent<ClothModifier>();
            var david = Scenery.Identify(character, "chr_david");
            _stage.IdentifySceneObjects();

            _stage.Play("seq_tidy");
            // Waiting for the cloth to go off first proves the message took effect before
            // ResetCloth re-enabled it.
            Frames.Until(() => !cloth.enabled);
            Frames.Until(() => !_stage.Player.IsActive);

            var pool = ServiceLocator.GetService<AssetPool>();
            Assert.Equal(table.transform.position, vase.transform.position);
            Assert.Equal(table.transform.rotation, vase.transform.rotation);
            Assert.Equal(spot.position, cup.transform.position);
            // sit_down puts David on its reference origin and rotation. The later PlaceAtAnimo
            // with wave, which has no reference, leaves him there.
            Assert.Equal(new Vector3(2f, 0f, 4f), david.transform.position);
            Assert.Equal(seat, david.transform.rotation);
            Assert.False(vase.IsVisible || vase.GetComponent<Renderer>().enabled || pool.GetComponentById<ISceneRepresentationComponent>("obj_vase").Visible);
            Assert.False(cup.IsVisible || cup.GetComponent<Renderer>().enabled);
            // Persistant="false" hides the cup in the scene but keeps its asset marked visible.
            Assert.True(pool.GetComponentById<ISceneRepresentationComponent>("obj_cup").Visible);
            Assert.False(handle.GetComponent<Renderer>().enabled || pool.GetComponentById<ISceneRepresentationComponent>("obj_door").IsSubObjectVisible("handle", true));
            Assert.True(cloth.enabled);
            Assert.False(david.DoClothReset);
            // RotY 90 with Fraction 2 turns the leaf by 90 / 2 = 45 degrees.
            Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 45f, 0f), leaf.localRotation) < 0.01f);
            // The leaf's turn is kept in the door's custom data under "leaf.localRotation.y".
            Assert.True(pool.GetComponentById<IAssetCustomDataComponent>("obj_door").HasData("leaf.localRotation.y"));
        }
    }
}
