/*
 * Runs the character game with a small logic package that holds a location, a player character and
 * a companion character. One test switches the current character and walks the switched-to
 * character with a key. The other checks how the companion behaves when a location is entered.
 * SetCurrentCharacter waits on the change returned by DefaultGameControl, so each test only
 * continues once a switch has completed. The ids passed to AddCharacter and AddSpawn are asset ids
 * declared in the package, and the package is loaded after Start and before any character is
 * added.
 */
using System;
using System.IO;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CharacterControl;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.Assets.Components;
using GalsaNia.GameCoreLib.GameComponents;
using GalsaNia.GameCoreLib.Messages;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Characters
{
    public class PlayerControlTests : IDisposable
    {
        /// <summary>
        /// Only chr_kate carries CompanionComponent and IsCompanion true, which makes her the
        /// companion found in the second test.
        /// </summary>
        private const string Logic = @"<package name=""test"">
  <asset id=""loc_hall""><component type=""ContextProvider""/><property name=""Layer"">location</property></asset>
  <asset id=""chr_david""><component type=""ContextReciever""/></asset>
  <asset id=""chr_kate""><component type=""ContextReciever""/><component type=""CompanionComponent""/><property name=""IsCompanion"">true</property></asset>
</package>";

        private readonly CharacterGame _game = new CharacterGame();

        public void Dispose()
        {
            _game.Dispose();
        }

        /// <summary>
        /// Gets the receiver component by asset id. Casts the control to DefaultGameControl because
        /// SetCurrentCharacter is called on that type. Frames.Until throws a TimeoutException after
        /// 10 seconds of real time if the change never completes.
        /// </summary>
        private static void SetCurrentCharacter(string id)
        {
            var reciever = ServiceLocator.GetService<AssetPool>().GetComponentById<IContextReciever>(id);
            var change = ((DefaultGameControl)ServiceLocator.GetService<IGameControl>()).SetCurrentCharacter(reciever, string.Empty);
            Frames.Until(() => change.IsDone);
        }

        [Fact]
        public void KeysWalkTheCharacterSwitchedToAwayFromTheCameraAndHerWalkIsCounted()
        {
            _game.Start();
            _game.LoadLogic(Logic);
            _game.AddGui();
            // Euler(30, -90, 0) points the camera's forward at (-cos30, -sin30, 0). Its flat
            // direction is -X, so walking away from the camera means decreasing x.
            _game.AddCamera("loc_hall", Quaternion.Euler(30f, -90f, 0f));
            var david = _game.AddCharacter("chr_david", Vector3.zero);
            var kate = _game.AddCharacter("chr_kate", new Vector3(5f, 0f, 0f));
            SetCurrentCharacter("chr_david");

            // Switching to chr_david first and then to chr_kate tests the hand-off. The character
            // left behind must fall back to AI control and not move.
            SetCurrentCharacter("chr_kate");
            UnityEngine.Input.SetKey(KeyCode.W, true);
            // The W key is held for 120 frames, which is 2 seconds of game time.
            Frames.Run(120);

            Assert.Same(kate, ServiceLocator.GetService<IPlayerControl>().CurrentPlayerRepresentation);
            Assert.Equal(CharacterMovementController.ControllerType.AI, david.GetComponent<CharacterMovementController>().Type);
            Assert.Equal(Vector3.zero, david.transform.position);
            // She starts at x = 5. A range of -5 to 2 means she moved at least 3 and at most 10
            // units along -X, while z stays within 0.3 of the line.
            Assert.InRange(kate.transform.position.x, -5f, 2f);
            Assert.InRange(Math.Abs(kate.transform.position.z), 0f, 0.3f);
            // The statistics file is tab-separated, as "float\tWalked\t<value>". The value is
            // parsed with the invariant culture so the decimal point does not depend on the
            // machine's culture.
            var walked = File.ReadAllLines(Path.Combine(UnityEngine.Application.persistentDataPath, "statistics", "statistics.txt"))
                .Single(l => l.StartsWith("float\tWalked\t"));
            Assert.InRange(float.Parse(walked.Split('\t')[2], System.Globalization.CultureInfo.InvariantCulture), 2f, 5f);
        }

        [Fact]
        public void OnEnteringALocationTheCompanionComesCloseTurnsToThePlayerAndKeepsTheSequencesSpeedLimit()
        {
            _game.Start();
            _game.LoadLogic(Logic);
            _game.AddGui();
            var david = _game.AddCharacter("chr_david", Vector3.zero);
            var kate = _game.AddCharacter("chr_kate", Vector3.zero, typeof(CharacterFocusController));
            // Each spawn point accepts only its own id. The player is asserted to stand exactly on
            // its spawn at (0, 0, -3), and the companion's spawn is 6 units away.
            AddSpawn("chr_david", new Vector3(0f, 0f, -3f));
            AddSpawn("chr_kate", new Vector3(6f, 0f, -3f));
            SetCurrentCharacter("chr_david");
            var kateMovement = kate.GetComponent<CharacterMovementController>();
            // The 0.8 cap is set at Sequence priority. The final assertion shows that the
            // companion's own movement over the 600 frames leaves it in place.
            kateMovement.SetMaxSpeedOverride(CharacterMovementController.OverridePriority.Sequence, 0.8f);

            // a context change publishes this once the location's scenes are loaded; scenes are engine content that isn't here
            var game = ServiceLocator.GetService<IGameControl>();
            // The message carries the "location" layer and loc_hall's context provider, which is
            // the context that is entered.
            ServiceLocator.GetService<IMessageBus>().Publish(new CurrentContextChangedMessage(game, "location", null,
                ServiceLocator.GetService<AssetPool>().GetComponentById<IContextProvider>("loc_hall"), string.Empty));
            Frames.Run(600);

            Assert.Equal(new Vector3(0f, 0f, -3f), david.transform.position);
            Assert.Same(kate, ServiceLocator.GetService<ICompanionControl>().CurrentCompanions.Single().Identifier);
            // Starting 6 units away, the companion ends up 1 to 4 units from the player, so she
            // came closer.
            Assert.InRange(Vector3.Distance(kate.transform.position, david.transform.position), 1f, 4f);
            Assert.False(kateMovement.IsTurnRequired(david.transform.position));
            Assert.Equal(0.8f, kateMovement.CurrentMaxSpeed);
        }

        /// <summary>
        /// AllowedIds holds just the given id, so each character gets its own spawn point at the
        /// given position.
        /// </summary>
        private static void AddSpawn(string id, Vector3 position)
        {
            var spawn = new GameObject("spawn_" + id).AddComponent<SpawnPosition>();
            spawn.AllowedIds = new[] { id };
            spawn.SourceContextId = string.Empty;
            spawn.transform.position = position;
        }
    }
}
