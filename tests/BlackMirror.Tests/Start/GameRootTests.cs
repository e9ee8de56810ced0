/*
 * Starts the game with its default folders and checks that the service locator returns an object
 * for each listed service. It then waits until every initializable service except the user
 * interface manager reports initialized. The user interface manager depends on the GUI scene,
 * which can't be loaded in this run. After ten more frames it is still uninitialized, and the log
 * holds the scene-load failure. Dispose resets the player loop after the test.
 */
using System;
using System.Linq;
using GalsaNia.Animations;
using GalsaNia.Animations.Entities;
using GalsaNia.Audio;
using GalsaNia.BlackMirror.Assets.Code.Scripts;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.GameComponents;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Picking;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.SoundSystem;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.ResourceSystem;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Assets;
using GalsaNia.GameCoreLib.GameComponents;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Start
{
    public class GameRootTests : IDisposable
    {
        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void MainCreatesTheServicesAndInitializesThemUpToTheMissingGuiScene()
        {
            GameStart.Start();
            var services = new object[]
            {
                ServiceLocator.GetService<IUpdateProvider>(), ServiceLocator.GetService<ITimeScaleManager>(), ServiceLocator.GetService<ICoroutineRoot>(),
                ServiceLocator.GetService<ILocalizationService>(), ServiceLocator.GetService<ILanguageProvider>(), ServiceLocator.GetService<IAssetLoader>(),
                ServiceLocator.GetService<IMenuStateMachine>(), ServiceLocator.GetService<IUserInterfaceManager>(), ServiceLocator.GetService<ICameraManager>(),
                ServiceLocator.GetService<ICameraManagerCore>(), ServiceLocator.GetService<IInputManager>(), ServiceLocator.GetService<INotificationManager>(),
                ServiceLocator.GetService<IGameControl>(), ServiceLocator.GetService<ISceneManager>(), ServiceLocator.GetService<ISceneObjectMap>(),
                ServiceLocator.GetService<IAssetFactory>(), ServiceLocator.GetService<IPlayerControl>(),
                ServiceLocator.GetService<ICompanionControl>(), ServiceLocator.GetService<IPickingControl>(), ServiceLocator.GetService<ICloseupControl>(),
                ServiceLocator.GetService<IIngameInputManager>(), ServiceLocator.GetService<IPlatformManager>(), ServiceLocator.GetService<ISavegameManager>(),
                ServiceLocator.GetService<IConfig>(), ServiceLocator.GetService<IQualityManager>(), ServiceLocator.GetService<IResourcePackageManager>(),
                ServiceLocator.GetService<IContextResourceMapping>(), ServiceLocator.GetService<IAutoAnimationFilter>(), ServiceLocator.GetService<IAnimationResourceProvider>(),
                ServiceLocator.GetService<IEntityDatabase>(), ServiceLocator.GetService<GalsaNia.BlackMirror.Assets.Code.Scripts.AnimationSystem.Events.IAnimationEventSystem>(),
                ServiceLocator.GetService<GalsaNia.BlackMirror.Assets.Code.Scripts.AttachmentSystem.IAttachmentSystem>(), ServiceLocator.GetService<IVisionSystem>(),
                ServiceLocator.GetService<Assets.Code.Scripts.Benchmark.IBenchmarkRunner>(), ServiceLocator.GetService<IResourceManager>(),
                ServiceLocator.GetService<ISoundManager>(), ServiceLocator.GetService<IAudioResourceProvider>(), ServiceLocator.GetService<IAudioListenerControl>()
            };
            // A null entry means a lookup returned nothing; OfType below would silently drop it,
            // so it has to be caught here.
            Assert.DoesNotContain(null, services);

            // Distinct counts an object reached through more than one interface only once.
            var initializables = services.OfType<IInitializable>().Distinct().ToList();
            // Single throws unless exactly one initializable entry is a UserInterfaceManager.
            var gui = initializables.Single(s => s is UserInterfaceManager);
            // The GUI manager is left out of the wait because it never finishes here, and
            // including it would keep the loop waiting.
            Frames.Until(() => initializables.Where(s => s != gui).All(s => s.IsInitialized));

            // The ten extra frames give the manager time to fail, so the false check below is not
            // just an early reading.
            Frames.Run(10);
            Assert.False(gui.IsInitialized);
            Assert.Contains(GameStart.Log, l => l.StartsWith("Scene 'GUI' couldn't be loaded"));
        }
    }
}
