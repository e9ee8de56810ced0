/*
 * Plays a five-action sequence on a SequenceStage and checks each effect on the screen and on a
 * virtual joystick: a fade out, showing the Notebook view model, a rumble, hiding the view model
 * and a fade in. The constructor builds the stage and adds the pad. Dispose removes the pad and
 * disposes the stage, which resets the player loop and deletes the stage's temporary folder. The
 * test builds the Notebook view model before LoadLogic and the fader after it, marks the
 * controller as the last used input, then follows the actions in order.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.Util;
using GalsaNia.BlackMirror.Assets.Code.Scripts.UI.ViewModels;
using GalsaNia.GameCoreLib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BlackMirror.Tests.Sequences
{
    public class ScreenTests : IDisposable
    {
        private const string Actions = @"
<action type=""Fade"" FadeOut=""true"" FadeTime=""0.5""/>
<action type=""ShowViewModel"" ViewModelId=""Notebook""/>
<action type=""Rumble"" Duration=""0.5"" Intensity=""Medium""/>
<action type=""HideViewModel"" ViewModelId=""Notebook""/>
<action type=""Fade"" FadeOut=""false"" FadeTime=""0.5""/>";

        private readonly SequenceStage _stage = new SequenceStage(SequenceStage.Sequence("seq_flashback", Actions));
        private readonly Rewired.Joystick _pad = Rewired.ReInput.controllers.AddJoystick("pad", Guid.NewGuid());

        public void Dispose()
        {
            Rewired.ReInput.controllers.RemoveJoystick(_pad);
            _stage.Dispose();
        }

        [Fact]
        public void ScreenActionsFadeShowAndHideAndEndOnceDoneWhileTheRumbleShakesThePad()
        {
            var notebook = _stage.AddViewModel<ViewModel>("Notebook");
            var page = new GameObject("page").AddComponent<CanvasRenderer>();
            page.transform.SetParent(notebook.transform, false);
            _stage.LoadLogic();
            var fader = new GameObject("Fader").AddComponent<ScreenFader>();
            fader.FullScreenImage = new GameObject("Image", typeof(RectTransform)).AddComponent<Image>();
            fader.FullScreenImage.color = Color.clear;
            // the player picks up the pad; the input layers of the GUI, which would note it, aren't built here
            _pad.SetButton("ButtonA", true);
            var input = (InputManager)ServiceLocator.GetService<IInputManager>();
            input.InputMapper.LastUsedInputType = GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider.InputType.Controller;
            Frames.Run(1);
            var started = Time.time;

            _stage.Play("seq_flashback");
            // Waits until the notebook is active and its child renderer is fully opaque. By then
            // the first fade must already have reached black, which the next line checks.
            Frames.Until(() => notebook.gameObject.activeSelf && page.GetAlpha() == 1f);
            Assert.Equal(Color.black, fader.FullScreenImage.color);
            // The test expects 0.7 on the left motor for Medium intensity. Waiting for the motor
            // to return to zero covers the rumble's 0.5 s duration.
            Frames.Until(() => _pad.vibrationLeftMotor == 0.7f);
            Frames.Until(() => _pad.vibrationLeftMotor == 0f);
            Frames.Until(() => !_stage.Player.IsActive);

            Assert.False(notebook.gameObject.activeSelf);
            Assert.Equal(0f, page.GetAlpha());
            Assert.Equal(0f, fader.FullScreenImage.color.a);
            // This is a lower bound on the elapsed time: two 0.5 s screen fades plus the
            // notebook's FadeTime once for showing and once for hiding. For example, a FadeTime of
            // 0.25 requires at least 0.5 + 0.5 + 0.5 = 1.5 s.
            Assert.True(Time.time - started >= 0.5f + notebook.FadeTime * 2 + 0.5f);
        }
    }
}
