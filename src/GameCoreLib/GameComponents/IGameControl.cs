/*
 * Contract of the running game: what is current (contexts, character, inventory items, camera),
 * whether saving and interaction are allowed, and starting, stopping and moving between contexts,
 * which return an IAsyncOp to poll.
 */
using System;
using System.Collections.Generic;
using GalsaNia.GameCoreLib.Assets.Components;

namespace GalsaNia.GameCoreLib.GameComponents
{
    public interface IGameControl
    {
        IEnumerable<IContextProvider> CurrentContexts { get; }

        IContextReciever CurrentCharacter { get; }

        IEnumerable<IInventoryAssetComponent> CurrentInventoryItems { get; }

        bool IsGameRunning { get; }

        bool MaySave { get; }

        bool MayAutosave { get; }

        TimeSpan PlayedTime { get; }

        string GameVersion { get; set; }

        string CurrentCameraId { get; }

        bool IsKioskMode();

        IContextProvider GetContext(string layer);

        bool IsRecieverInCurrentContexts(IContextReciever reciever);

        bool MayInteract();

        bool MayInteract(BlockOperations operations);

        bool MayTransitionToContext(IContextProvider context);

        IAsyncOp TransitionToContext(IContextProvider context, string tag);

        bool CanExitChildContext();

        IAsyncOp ExitChildContext();

        void Interact(string mode, IInteractionComponent component);

        /// <summary>
        /// Starts from an IGameSnapshot, which supplies the contexts, active player, camera id and
        /// played time.
        /// </summary>
        IAsyncOp StartGame(IGameSnapshot snapshot);

        IAsyncOp StopGame();

        void GameOver(string cause = null);
    }
}
