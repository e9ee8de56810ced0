/*
 * Writes a hand-made savegame into the user folder before the start so the savegame manager lists
 * it. The test then loads that savegame from the LoadGame menu state. It checks that the menu
 * passes through the loading screen into Ingame, and that the asset property, context, player,
 * camera and played time come back. The loading-screen and menu-background view models are
 * registered before the services settle, since the menu states switched to below use them.
 */
using System;
using System.IO;
using System.Linq;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Settings
{
    public class SavegameLoadTests : IDisposable
    {
        /// <summary>
        /// playedTime is read as TimeSpan ticks: 6,000,000,000 × 100 ns is 600 s, the ten minutes
        /// asserted below. itm_key is "false" in the logic package, so "true" can only come from
        /// this file.
        /// </summary>
        private const string Savegame = @"<savegame name=""Desk"" playedTime=""6000000000"" gameVersion=""1.0"">
  <screenshot></screenshot>
  <contexts><context assetId=""cls_desk"" /></contexts>
  <activePlayer assetId=""chr_david"" />
  <activeCamera cameraId=""cam_desk"" />
  <assets><asset assetId=""itm_key""><property name=""Found"">true</property></asset></assets>
</savegame>";

        private readonly string _userFolder = Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlayerLoop.Reset();
            Directory.Delete(_userFolder, true);
        }

        [Fact]
        public void LoadingASavegameFromStorageRestoresTheGameAndTheMenuGoesIngame()
        {
            Directory.CreateDirectory(_userFolder);
            // The file is written before the start so the manager lists it; Entries.Single below
            // needs exactly this one entry.
            File.WriteAllText(Path.Combine(_userFolder, "Desk.ksg"), Savegame);
            Session.Start(GameStart.DataFolder, _userFolder);
            Session.ViewModel<LoadingScreenViewModel>("LoadingScreen");
            Session.ViewModel<ViewModel>("MenuBackground");
            Session.WaitForServices();
            Session.LoadLogic();
            Session.EnterMenu("MainMenu.LoadGame");
            var game = ServiceLocator.GetService<IGameControl>();
            var menu = ServiceLocator.GetService<IMenuStateMachine>();

            var load = game.StartGame(ServiceLocator.GetService<ISavegameManager>().Entries.Single());
            // The loading-screen state is awaited on its own, because checking only the final
            // state would not show that the menu passed through it.
            Frames.Until(() => menu.CurrentStateId == "LoadingScreen.LoadGame");
            Frames.Until(() => load.IsDone && menu.CurrentStateId == "Ingame");

            Assert.Equal("true", ServiceLocator.GetService<AssetPool>().GetAssetById("itm_key").Properties["Found"]);
            Assert.Equal(new[] { "cls_desk" }, game.CurrentContexts.Select(c => c.Owner.Id));
            Assert.Equal("chr_david", game.CurrentCharacter.Owner.Id);
            Assert.Equal("cam_desk", game.CurrentCameraId);
            Assert.True(game.PlayedTime >= TimeSpan.FromMinutes(10));
        }
    }
}
