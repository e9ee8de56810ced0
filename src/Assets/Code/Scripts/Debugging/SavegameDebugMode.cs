/*
 * Debug page for savegames. It shows save status labels, then an options list built by FillOptions
 * with buttons to create a savegame, create an autosave and load each listed entry. The game
 * control and savegame manager are fetched lazily from the service locator and cached. The first
 * FillOptions call subscribes to savegame change messages, and each such message rebuilds the
 * options so the list follows the manager's current entries.
 */
using Assets.Code.Scripts.DebugView;
using global::GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using global::GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using global::GalsaNia.GameCoreLib;
using global::GalsaNia.GameCoreLib.GameComponents;
using System;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Debugging
{
    public class SavegameDebugMode : AbstractOptionsDebugMode
    {
        public override string Name
        {
            get { return "Savegames"; }
        }

        public override string Description
        {
            get { return "Savegames"; }
        }

        public override int Priority
        {
            get { return 20; }
        }

        /// <summary>
        /// Looked up on first use and cached; while no service is registered it stays null and is
        /// looked up again on the next access.
        /// </summary>
        private IGameControl GameControl
        {
            get
            {
                if (_gameControl == null)
                {
                    _gameControl = ServiceLocator.GetService<IGameControl>();
                }
                return _gameControl;
            }
        }

        
        public SavegameDebugMode()
        {
        }

        public override void PrintContent()
        {
            GUILayout.Label("MaySave: " + GameControl.MaySave);
            GUILayout.Label("Time Played: " + GameControl.PlayedTime);
            GUILayout.Label("Autosave pending: " + SavegameManager.AutosavePending);
            GUILayout.Label("Time until Autosave: " + SavegameManager.TimeUntilAutosave + "s");
            
            // The labels come first, and then the base class draws the options.
            base.PrintContent();
        }

        protected override void FillOptions(OptionsCollection options)
        {
            // Guid.Empty marks that no subscription exists yet, so repeated rebuilds subscribe
            // only once.
            if (_savegamesSub == System.Guid.Empty)
            {
                _savegamesSub = ServiceLocator.GetService<IMessageBus>().Subscribe<SavegamesChangedMessage>(OnSavegamesChanged);
            }
            // With no manager registered, no options are added, but the subscription above is
            // already in place.
            if (SavegameManager == null)
            {
                return;
            }
            options.AddOption("Create Savegame", () =>
            {
                // A manual save is created only while a game is running and interaction is
                // allowed; the autosave option below has no such check.
                if (GameControl.IsGameRunning && GameControl.MayInteract())
                {
                    SavegameManager.CreateSavegame();
                }
            });
            options.AddOption("Create Autosave", () =>
            {
                SavegameManager.CreateAutosave();
            });
            foreach (SavegameItem item in SavegameManager.Entries)
            {
                // Copied into a local so each option's closure loads its own entry and not
                // whichever item the loop variable last held.
                SavegameItem localEntry = item;
                options.AddOption(item.Name + " (" + item.LastModification + ")", () =>
                {
                    if (GameControl == null)
                    {
                        return;
                    }
                    // A running game is stopped before the chosen savegame is started.
                    if (GameControl.IsGameRunning)
                    {
                        GameControl.StopGame();
                    }
                    GameControl.StartGame(localEntry);
                });
            }
        }

        private void OnSavegamesChanged(SavegamesChangedMessage msg)
        {
            RebuildOptions();
        }

        private ISavegameManager _savegameManager;
        private IGameControl _gameControl;

        private Guid _savegamesSub;

        private ISavegameManager SavegameManager
        {
            get
            {
                if (_savegameManager == null)
                {
                    _savegameManager = ServiceLocator.GetService<ISavegameManager>();
                }
                return _savegameManager;
            }
        }
    }
}
