using System;
using System.Collections.Generic;
using System.IO;
using Assets.Code.Scripts.UI.Stylesheets;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Application;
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
        private readonly string _userFolder = Path.Combine(Path.GetTempPath(), "bm-user-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlayerLoop.Reset();
            Directory.Delete(_userFolder, true);
        }

        [Fact]
        public void TheGuiScenesScreensCamerasAndCanvasesAreCollectedAndInitializedLitAsTheSettingsSayAndStyledByTheSelectedSheet()
        {
            Directory.CreateDirectory(_userFolder);
            File.WriteAllText(Path.Combine(_userFolder, "config.cfg"), "<config><setting key=\"gamma\">0.7</setting></config>");
            var gui = new Gui(_userFolder);
            var controllerHint = gui.Add<OnlySpecificInputType>("ControllerHint");
            var sheet = ScriptableObject.CreateInstance<Stylesheet>();
            sheet.AddClass("title", StyleClassType.Text);
            sheet.GetClass("title").GetPropertyIncludingParent<ColorStyleProperty>("FontColor").value = Color.red;
            gui.Add<StyleSheetSelection>("Stylesheets").initialSheet = sheet;
            var title = Gui.Prefab<Text>("Title");
            title.gameObject.AddComponent<Style>().classNames = new List<string> { "title" };
            gui.Open();
            var ui = ServiceLocator.GetService<IUserInterfaceManager>();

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
        }
    }
}
