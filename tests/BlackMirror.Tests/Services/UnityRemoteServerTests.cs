using System;
using System.Threading;
using System.Threading.Tasks;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Remoting;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Services
{
    public class UnityRemoteServerTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void ARemoteToolGetsAnswersFromTheRunningGameWhileTheMissingKape2ToolIsSkipped()
        {
            GameStart.Start();
            new GameObject("Door").AddComponent<SceneObjectIdentifier>().AssetId = "door_library";
            var director = new GameObject("Director");
            // The director stays inactive until its location id is added, so once activated it
            // already lists cam_library.
            director.SetActive(false);
            director.AddComponent<CameraDirector>().LocationIds.Add("cam_library");
            director.SetActive(true);
            var mainThread = Thread.CurrentThread;
            Thread receivingThread = null;
            GamePauseChangedMessage received = null;
            ServiceLocator.GetService<IMessageBus>().Subscribe<GamePauseChangedMessage>(m =>
            {
                receivingThread = Thread.CurrentThread;
                received = m;
            });
            var tool = new ServiceManager();
            tool.RegisterRemoteServer<IUnityRemoteServer, IUnityRemoteServer>("Unity", "127.0.0.1", 9111);
            var server = tool.GetService<IUnityRemoteServer>();

            var sceneObjects = CallFromTool(() => server.GetSceneObjects(SceneObjectUsage.Default));
            var cameras = CallFromTool(() => server.GetCameras());
            CallFromTool(() => { server.PublishMessage(new GamePauseChangedMessage(null, true)); return true; });
            Frames.Until(() => received != null);

            Assert.Equal("door_library", Assert.Single(sceneObjects));
            Assert.Equal("cam_library", Assert.Single(cameras));
            Assert.True(received.IsPaused);
            // The message is published from the tool's thread but must be delivered on the main
            // thread.
            Assert.Same(mainThread, receivingThread);
            // The test expects the game to register no IRemoteServer service at all.
            Assert.Null(ServiceLocator.GetService<IRemoteServer>());
            Assert.Single(GameStart.Log, l => l == "unable to initialize network");
        }

        // The tool calls from its own thread while the game runs its frames, as it would from its own process.
        private static T CallFromTool<T>(Func<T> call)
        {
            // Task.Run puts the call on a pool thread while the main thread keeps running frames
            // so the game can answer. task.Result rethrows a failed call's exception wrapped in an
            // AggregateException.
            var task = Task.Run(call);
            Frames.Until(() => task.IsCompleted);
            return task.Result;
        }
    }
}
