/*
 * Builds one GUI over a scene set that carries the cutscene camera system, with a temporary user
 * folder that holds a gamma setting and a demo music file. It then opens the GUI and checks that
 * view models, input, cameras, canvases, brightness, stylesheet styling, the initialized message
 * and the menu music were all set up. Each test instance owns two resources, a unique temp folder
 * and the SceneData, and both are released in Dispose, which xUnit calls after the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Code.Scripts.UI.Stylesheets;
using BlackMirror.Tests.Audio;
using BlackMirror.Tests.Scenes;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Screens
{
    public class GuiBootstrapTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so every test instance gets its own
        /// folder and parallel runs cannot share a config.cfg.
        /// </summary>
        private readonly string _userFolder = Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));

        private readonly SceneData _data = Gui.WithCutsceneCameraSystem(new SceneData());

        public void Dispose()
        {
            _data.Dispose();
            // A recursive delete removes config.cfg with the folder; Delete throws if the folder
            // is absent, so the test must create it before Dispose runs.
            Directory.Delete(_userFolder, true);
        }

        [Fact]
        public void TheGuiScenesScreensCamerasAndCanvasesAreCollectedAndInitializedLitAsTheSettingsSayAndStyledByTheSelectedSheet()
        {
            Directory.CreateDirectory(_userFolder);
            // The gamma value 0.7 is the one read back as the Brightness of the
            // NotificationCamera's BrightnessEffect.
            File.WriteAllText(Path.Combine(_userFolder, "config.cfg"), "<config><setting key=\"gamma\">0.7</setting></config>");
            // the menu's music is art, not shipped
            Directory.CreateDirectory(Path.Combine(_data.Folder, "BlackMirror_Data", "Resources", "audio", "music"));
            // The file name without its extension, bm_maintheme_demo, is the clip name the
            // assertion expects on the "## music ##" AudioSource.
            File.WriteAllBytes(Path.Combine(_data.Folder, "BlackMirror_Data", "Resources", "audio", "music", "bm_maintheme_demo.wav"), AudioGame.Wav(2f, 0.5f));
            var gui = new Gui(_userFolder, false, _data);
            var initialized = 0;
            // Subscribing before Open is required to see the message published while opening; the
            // assertion expects exactly one, so a second publish would fail the test.
            ServiceLocator.GetService<IMessageBus>().Subscribe<GameRootInitializedMessage>(m => initialized++);
            // Added before Open; the test expects Open to leave this hint inactive.
            var controllerHint = gui.Add<OnlySpecificInputType>("ControllerHint");
            var sheet = ScriptableObject.CreateInstance<Stylesheet>();
            sheet.AddClass("title", StyleClassType.Text);
            sheet.GetClass("title").GetPropertyIncludingParent<ColorStyleProperty>("FontColor").value = Color.red;
            // The sheet must be selected before Open so that elements created afterwards are
            // styled by it.
            gui.Add<StyleSheetSelection>("Stylesheets").initialSheet = sheet;
            var title = Gui.Prefab<Text>("Title");
            // Only the class name "title" links this prefab to the red FontColor set on the sheet
            // above.
            title.gameObject.AddComponent<Style>().classNames = new List<string> { "title" };
            gui.Open();
            var ui = ServiceLocator.GetService<IUserInterfaceManager>();

            // The copy, not the prefab, is checked: instantiating after Open must apply the red
            // colour and parent it under the GUI root.
            var copy = UserInterfaceManager.InstantiateUIElement(title, gui.Root.transform);

            Assert.Same(gui.Root.GetComponentInChildren<MainMenuViewModel>(true), ui.GetViewmodel("MainMenu"));
            Assert.False(ui.GetViewmodel("Notification").gameObject.activeSelf);
            Assert.True(ui.GetViewmodel("MenuHeader").IsInitialized);
            Assert.NotNull(ServiceLocator.GetService<IIngameInputManager>().MenuToggle);
            Assert.Equal(0.7f, ui.GetUICamera("NotificationCamera").GetComponent<BrightnessEffect>().Brightness);
            Assert.NotNull(ui.GetUICanvas("UICanvas"));
            Assert.False(controllerHint.gameObject.activeSelf);
            Assert.Equal(Color.red, copy.color);
            Assert.Same(gui.Root.transform, copy.transform.parent);
            Assert.Equal(1, initialized);
            Assert.Equal("bm_maintheme_demo", GameObject.Find("## music ##").GetComponent<AudioSource>().clip.name);
            Assert.NotNull(GameObject.Find("CutsceneCameraSystem(Clone)"));
        }
    }
}
