/*
 * Builds the menu and game-flow state machine on top of SimpleStateMachine. The constructor first
 * registers every dotted state id, then the named triggers that move between them, and Initialize
 * later attaches the view-model handlers before running the base initialization. States are looked
 * up by string id, so InitStates must run before InitTransitions, whose loops read the registered
 * hierarchy back through GetRootStates, GetState and GetSubStates. Several triggers, such as
 * OpenMenu, Inventory, Diary and Questlog, are registered in both directions so the same input
 * opens and closes a screen.
 */
using System.Collections;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.StateHandler;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Util;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.UI
{
    /// <summary>
    /// The states of the main menu system - a finite state machine.
    /// </summary>
    public class MenuStateMachine : SimpleStateMachine, IMenuStateMachine
    {
        public MenuStateMachine(ICoroutineRoot coroutineRoot, IMessageBus messageBus)
            : base(coroutineRoot, messageBus)
        {
            // InitStates and InitTransitions are virtual and called from this constructor, so an
            // override in a subclass runs before that subclass's own constructor body and cannot
            // rely on fields that body sets.
            InitStates();
            InitTransitions();
        }

        /// <summary>
        /// Nesting is passed explicitly as the second argument rather than taken from the dots in
        /// the id, and each parent id is added before any state naming it. isDefault: true is given
        /// to exactly one child of MainMenu, IngameMenu, Inventory, GameOver and Notebook.
        /// </summary>
        protected virtual void InitStates()
        {
            this.AddState("Ingame");
            this.AddState("SplashScreen");
            this.AddState("LoadingScreen");
            this.AddState("LoadingScreen.LoadLogic", "LoadingScreen");
            this.AddState("LoadingScreen.LoadGame", "LoadingScreen");
            this.AddState("LoadingScreen.BackToMain", "LoadingScreen");
            this.AddState("Menu");
            this.AddState("Ingame.Puzzle", "Ingame");
            this.AddState("Ingame.Credits", "Ingame");

            this.AddState("MainMenu");
            this.AddState("MainMenu.List", "MainMenu", isDefault: true);
            this.AddState("MainMenu.LoadGame", "MainMenu");
            this.AddState("MainMenu.NewGame", "MainMenu");
            this.AddState("MainMenu.Extras", "MainMenu");
            // Unlike MainMenu.Extras.ArtGallery, MainMenu.Extras.Puzzle gets no parent argument;
            // its entry and exit transitions are registered explicitly in InitTransitions, and its
            // SavingConfig child hangs under it.
            this.AddState("MainMenu.Extras.Puzzle");
            this.AddState("MainMenu.Extras.Puzzle.SavingConfig", "MainMenu.Extras.Puzzle");
            this.AddState("MainMenu.Extras.ArtGallery", "MainMenu.Extras");
            this.AddState("MainMenu.Settings", "MainMenu");
            this.AddState("MainMenu.Settings.Saving", "MainMenu.Settings");
            // MainMenu.Controls also has no parent argument, and its Controls and Back transitions
            // are added by hand at the end of InitTransitions.
            this.AddState("MainMenu.Controls");
            this.AddState("MainMenu.Mappings", "MainMenu");
            this.AddState("MainMenu.Credits", "MainMenu");

            // IngameMenu, Inventory and Notebook sit under Menu, whose handler sets up the
            // MenuHeader view model.
            this.AddState("IngameMenu", "Menu");
            this.AddState("IngameMenu.List", "IngameMenu", isDefault: true);
            this.AddState("IngameMenu.SaveGame", "IngameMenu");
            this.AddState("IngameMenu.SaveGame.Saving", "IngameMenu.SaveGame");
            this.AddState("IngameMenu.LoadGame", "IngameMenu");
            this.AddState("IngameMenu.Settings", "IngameMenu");
            this.AddState("IngameMenu.Settings.Saving", "IngameMenu.Settings");

            this.AddState("Inventory", "Menu");
            this.AddState("Inventory.List", "Inventory", isDefault: true);
            this.AddState("Inventory.ExamineItem", "Inventory");
            this.AddState("Inventory.ForceExamineItem", "Inventory");

            this.AddState("ShowRoom");

            this.AddState("GameOver");
            this.AddState("GameOver.Buttons", "GameOver", isDefault: true);
            this.AddState("GameOver.LoadGame", "GameOver");

            this.AddState("Notebook", "Menu");
            this.AddState("Notebook.Diary", "Notebook", isDefault: true);
            this.AddState("Notebook.DiaryEntry", "Notebook.Diary");
            this.AddState("Notebook.Questlog", "Notebook");
            this.AddState("Notebook.QuestlogEntry", "Notebook.Questlog");
        }

        /// <summary>
        /// Each call registers a from state, a trigger name and a target state. The loops give
        /// broad defaults and the explicit lines add the rest, and every id looked up here must
        /// already have been registered by InitStates.
        /// </summary>
        protected virtual void InitTransitions()
        {
            // Each root state gets a Reset trigger back to MainMenu and a StopGame trigger into
            // the BackToMain loading screen, which goes on to MainMenu on LoadingFinished.
            foreach (var state in GetRootStates())
            {
                this.AddTransition(state.Id, "Reset", "MainMenu");
                this.AddTransition(state.Id, "StopGame", "LoadingScreen.BackToMain");
            }

            foreach (var state in GetState("MainMenu").GetSubStates())
            {
                if (state.Id != "MainMenu.List")
                {
                    // The trigger name is the last segment of the sub-state id. For
                    // "MainMenu.LoadGame", LastIndexOf('.') is 8 and Substring(9) gives
                    // "LoadGame", so firing LoadGame in MainMenu enters MainMenu.LoadGame, and
                    // Back returns to MainMenu. MainMenu.List is skipped, so it gets neither a
                    // List trigger nor a Back out of it.
                    this.AddTransition("MainMenu", state.Id.Substring(state.Id.LastIndexOf('.') + 1), state.Id);
                    this.AddTransition(state.Id, "Back", "MainMenu");
                }
            }

            // OpenMenu toggles: from Ingame it opens IngameMenu, and from IngameMenu the same
            // trigger, like Continue, returns to Ingame.
            this.AddTransition("Ingame", "OpenMenu", "IngameMenu");
            this.AddTransition("IngameMenu", "OpenMenu", "Ingame");
            this.AddTransition("IngameMenu", "Continue", "Ingame");

            foreach (var state in GetState("IngameMenu").GetSubStates())
            {
                if (state.Id != "IngameMenu.List")
                {
                    // Same last-segment naming as for MainMenu: "IngameMenu.SaveGame" yields the
                    // trigger SaveGame, and Back from it returns to IngameMenu.
                    this.AddTransition("IngameMenu", state.Id.Substring(state.Id.LastIndexOf('.') + 1), state.Id);
                    this.AddTransition(state.Id, "Back", "IngameMenu");
                }
            }

            // Each Save leads into a Saving state that waits for SavingFinished. After a game save
            // it drops straight back to Ingame, the settings saves return to their menu, and the
            // puzzle config save returns to the puzzle screen.
            this.AddTransition("IngameMenu.SaveGame", "Save", "IngameMenu.SaveGame.Saving");
            this.AddTransition("IngameMenu.SaveGame.Saving", "SavingFinished", "Ingame");
            this.AddTransition("IngameMenu.Settings", "Save", "IngameMenu.Settings.Saving");
            this.AddTransition("IngameMenu.Settings.Saving", "SavingFinished", "IngameMenu");
            this.AddTransition("MainMenu.Settings", "Save", "MainMenu.Settings.Saving");
            this.AddTransition("MainMenu.Settings.Saving", "SavingFinished", "MainMenu");

            this.AddTransition("MainMenu.Extras.Puzzle", "Save", "MainMenu.Extras.Puzzle.SavingConfig");
            this.AddTransition("MainMenu.Extras.Puzzle.SavingConfig", "SavingFinished", "MainMenu.Extras.Puzzle");

            // LoadSnapshot is registered separately on each state a load may start from, and all
            // of them lead to LoadingScreen.LoadGame. That state ends in Ingame on LoadingFinished
            // or in MainMenu on LoadingCanceled.
            this.AddTransition("MainMenu", "LoadSnapshot", "LoadingScreen.LoadGame");
            this.AddTransition("Ingame", "LoadSnapshot", "LoadingScreen.LoadGame");
            this.AddTransition("IngameMenu", "LoadSnapshot", "LoadingScreen.LoadGame");
            this.AddTransition("Inventory", "LoadSnapshot", "LoadingScreen.LoadGame");
            this.AddTransition("GameOver", "LoadSnapshot", "LoadingScreen.LoadGame");
            this.AddTransition("Notebook", "LoadSnapshot", "LoadingScreen.LoadGame");

            // Startup path: SplashScreen fires LoadLogic into LoadingScreen.LoadLogic, which
            // reaches MainMenu on LoadingFinished.
            this.AddTransition("SplashScreen", "LoadLogic", "LoadingScreen.LoadLogic");
            this.AddTransition("LoadingScreen.LoadLogic", "LoadingFinished", "MainMenu");
            this.AddTransition("LoadingScreen.LoadGame", "LoadingFinished", "Ingame");
            this.AddTransition("LoadingScreen.BackToMain", "LoadingFinished", "MainMenu");
            this.AddTransition("LoadingScreen.LoadGame", "LoadingCanceled", "MainMenu");

            // The Inventory trigger toggles between Ingame and Inventory. Back from the list
            // leaves to Ingame, while Back from ExamineItem returns to Inventory. ForceExamineItem
            // is entered straight from Ingame, and its Back skips the list and returns to Ingame.
            this.AddTransition("Ingame", "Inventory", "Inventory");
            this.AddTransition("Ingame", "ForceExamineItem", "Inventory.ForceExamineItem");
            this.AddTransition("Inventory", "Inventory", "Ingame");
            this.AddTransition("Inventory.List", "Back", "Ingame");
            this.AddTransition("Inventory", "ExamineItem", "Inventory.ExamineItem");
            this.AddTransition("Inventory.ExamineItem", "Back", "Inventory");
            this.AddTransition("Inventory.ForceExamineItem", "Back", "Ingame");
            this.AddTransition("IngameMenu", "Inventory", "Inventory");
            this.AddTransition("Inventory", "OpenMenu", "IngameMenu");

            this.AddTransition("MainMenu", "ShowRoom", "ShowRoom");
            this.AddTransition("ShowRoom", "BackToMain", "MainMenu");

            // Within GameOver, LoadGame and Back switch between the Buttons and LoadGame children,
            // and the LoadSnapshot trigger registered above leads out of it.
            this.AddTransition("Ingame", "GameOver", "GameOver");
            this.AddTransition("GameOver.Buttons", "LoadGame", "GameOver.LoadGame");
            this.AddTransition("GameOver.LoadGame", "Back", "GameOver.Buttons");

            // Diary and Questlog open the matching notebook page from Ingame, IngameMenu or
            // Inventory. On that page the same trigger again returns to Ingame, while the other
            // trigger swaps pages.
            this.AddTransition("Ingame", "Diary", "Notebook.Diary");
            this.AddTransition("Ingame", "Questlog", "Notebook.Questlog");
            this.AddTransition("IngameMenu", "Diary", "Notebook.Diary");
            this.AddTransition("IngameMenu", "Questlog", "Notebook.Questlog");
            this.AddTransition("Inventory", "Diary", "Notebook.Diary");
            this.AddTransition("Inventory", "Questlog", "Notebook.Questlog");
            this.AddTransition("Notebook", "OpenMenu", "IngameMenu");
            this.AddTransition("Notebook", "Inventory", "Inventory");
            this.AddTransition("Notebook.Diary", "Back", "Ingame");
            this.AddTransition("Notebook.Diary", "Diary", "Ingame");
            this.AddTransition("Notebook.Diary", "Questlog", "Notebook.Questlog");
            this.AddTransition("Notebook.Diary", "ExamineEntry", "Notebook.DiaryEntry");
            this.AddTransition("Notebook.DiaryEntry", "Back", "Notebook.Diary");
            this.AddTransition("Notebook.Questlog", "Back", "Ingame");
            this.AddTransition("Notebook.Questlog", "Questlog", "Ingame");
            this.AddTransition("Notebook.Questlog", "Diary", "Notebook.Diary");

            this.AddTransition("Ingame", "Puzzle", "Ingame.Puzzle");
            this.AddTransition("Ingame.Puzzle", "Back", "Ingame");

            // The puzzle under Extras returns to Extras on Back, whereas the in-game puzzle
            // returns to Ingame.
            this.AddTransition("MainMenu.Extras", "Puzzle", "MainMenu.Extras.Puzzle");
            this.AddTransition("MainMenu.Extras.Puzzle", "Back", "MainMenu.Extras");

            this.AddTransition("MainMenu.Extras", "ArtGallery", "MainMenu.Extras.ArtGallery");
            this.AddTransition("MainMenu.Extras.ArtGallery", "Back", "MainMenu.Extras");

            this.AddTransition("Ingame", "Credits", "Ingame.Credits");
            this.AddTransition("Ingame.Credits", "Back", "Ingame");

            this.AddTransition("MainMenu", "Controls", "MainMenu.Controls");
            this.AddTransition("MainMenu.Controls", "Back", "MainMenu");
        }

        /// <summary>
        /// Maps state ids to handlers that set up view models by name, and several states share
        /// one. IngameMenu reuses "MainMenu", both List children wrap the same MainMenuViewModel,
        /// every Saving state uses "Saving", and the two item viewers and two entry viewers are
        /// shared pairs. ViewModel.Find runs at this point, so it only sees view models that exist
        /// when Initialize is called, and the as cast yields null if "MainMenu" is not a
        /// MainMenuViewModel.
        /// </summary>
        protected virtual void InitStateHandlers()
        {
            // add state handlers to define view model setup
            this.SetStateHandler("Menu", new ViewModelStateHandler("MenuHeader"));
            this.SetStateHandler("Ingame", new ViewModelStateHandler("Ingame"));
            this.SetStateHandler("LoadingScreen", new ViewModelStateHandler("LoadingScreen"));

            this.SetStateHandler("MainMenu", new ViewModelStateHandler("MainMenu"));
            this.SetStateHandler("MainMenu.List", new MainMenuButtonStateHandler(ViewModel.Find("MainMenu") as MainMenuViewModel));
            this.SetStateHandler("MainMenu.LoadGame", new ViewModelStateHandler("LoadGame"));
            this.SetStateHandler("MainMenu.NewGame", new ViewModelStateHandler("NewGame"));
            this.SetStateHandler("MainMenu.Extras", new ViewModelStateHandler("Extras"));
            this.SetStateHandler("MainMenu.Settings", new ViewModelStateHandler("Settings"));
            this.SetStateHandler("MainMenu.Settings.Saving", new ViewModelStateHandler("Saving"));
            this.SetStateHandler("MainMenu.Controls", new ViewModelStateHandler("Controls"));
            this.SetStateHandler("MainMenu.Mappings", new ViewModelStateHandler("Mappings"));
            this.SetStateHandler("MainMenu.Credits", new ViewModelStateHandler("Credits"));

            this.SetStateHandler("Ingame.Credits", new ViewModelStateHandler("Credits"));

            this.SetStateHandler("IngameMenu", new ViewModelStateHandler("MainMenu"));
            this.SetStateHandler("IngameMenu.List", new MainMenuButtonStateHandler(ViewModel.Find("MainMenu") as MainMenuViewModel));
            this.SetStateHandler("IngameMenu.SaveGame", new ViewModelStateHandler("SaveGame"));
            this.SetStateHandler("IngameMenu.SaveGame.Saving", new ViewModelStateHandler("Saving"));
            this.SetStateHandler("IngameMenu.LoadGame", new ViewModelStateHandler("LoadGame"));
            this.SetStateHandler("IngameMenu.Settings", new ViewModelStateHandler("Settings"));
            this.SetStateHandler("IngameMenu.Settings.Saving", new ViewModelStateHandler("Saving"));
            this.SetStateHandler("Inventory", new ViewModelStateHandler("Inventory"));
            this.SetStateHandler("Inventory.List", new InventoryItemListStateHandler(ViewModel.Find("Inventory")));
            this.SetStateHandler("Inventory.ExamineItem", new ViewModelStateHandler("InventoryItemViewer"));
            this.SetStateHandler("Inventory.ForceExamineItem", new ViewModelStateHandler("InventoryItemViewer"));

            this.SetStateHandler("ShowRoom", new ShowRoomStateHandler());

            this.SetStateHandler("GameOver.Buttons", new ViewModelStateHandler("GameOver"));
            this.SetStateHandler("GameOver.LoadGame", new ViewModelStateHandler("LoadGame"));

            this.SetStateHandler("Notebook.Diary", new ViewModelStateHandler("Diary"));
            this.SetStateHandler("Notebook.Questlog", new ViewModelStateHandler("Questlog"));
            this.SetStateHandler("Notebook.DiaryEntry", new ViewModelStateHandler("DiaryEntryViewer"));
            this.SetStateHandler("Notebook.QuestlogEntry", new ViewModelStateHandler("DiaryEntryViewer"));

            this.SetStateHandler("Ingame.Puzzle", new ViewModelStateHandler("Puzzle"));

            this.SetStateHandler("MainMenu.Extras.Puzzle", new ViewModelStateHandler("Puzzle"));
            this.SetStateHandler("MainMenu.Extras.Puzzle.SavingConfig", new ViewModelStateHandler("Saving"));

            this.SetStateHandler("MainMenu.Extras.ArtGallery", new ViewModelStateHandler("ArtGallery"));
        }

        /// <summary>
        /// Handlers are attached first so they are in place when the base initialization handles
        /// initStateId. The base coroutine is run through the coroutine root and yielded on, so a
        /// caller of this coroutine waits for it to finish.
        /// </summary>
        public override IEnumerator Initialize(string initStateId)
        {
            InitStateHandlers();

            yield return _coroutineRoot.RunAsync(base.Initialize(initStateId));
        }
    }
}
