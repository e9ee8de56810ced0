/*
 * Checks that entering a closeup location whose PlayerMovable property is false zeroes the
 * character's vertical movement axis while W is held, and that leaving it restores the axis. The
 * package makes loc_study the parent of the desk closeup. The axis and closeup state are read
 * inside the closeup before leaving, and all four values are asserted afterwards.
 */
using System;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider;
using GalsaNia.BlackMirror.Assets.Code.Scripts.ItemExamination;
using GalsaNia.GameCoreLib;
using UnityEngine;
using Xunit;

namespace BlackMirror.Tests.Cameras
{
    public class CloseupControlTests : IDisposable
    {
        private const string Package = @"<package name=""test"">
  <asset id=""chr_david""><component type=""ContextReciever""/></asset>
  <asset id=""loc_study""><component type=""ContextProvider""/><property name=""Layer"">location</property></asset>
  <asset id=""loc_study_desk""><component type=""CloseupContextProvider""/><property name=""Layer"">location</property>
    <property name=""Parent"">loc_study</property><property name=""PlayerMovable"">false</property></asset>
</package>";

        public void Dispose()
        {
            PlayerLoop.Reset();
        }

        [Fact]
        public void ACloseupThatKeepsThePlayerStillBlocksTheCharacterMovementUntilItIsLeft()
        {
            GameStart.Start();
            TestLogic.Load(Package);
            var input = IngameGui.IngameInput();
            var closeup = ServiceLocator.GetService<ICloseupControl>();
            TestLogic.Player("chr_david", Vector3.zero);
            // W stays held for the whole test, so the axis reading 1 after leaving shows the block
            // was lifted, not that the key was pressed again.
            UnityEngine.Input.SetKey(KeyCode.W, true);

            TestLogic.EnterLocation("loc_study", "loc_study_desk");
            var movementInCloseup = input.CharacterMovement.GetAxis(InputAxis.MoveCharVertical);
            var inCloseup = closeup.InCloseup;
            TestLogic.EnterLocation("loc_study_desk", "loc_study");

            Assert.Equal(0f, movementInCloseup);
            Assert.True(inCloseup);
            Assert.Equal(1f, input.CharacterMovement.GetAxis(InputAxis.MoveCharVertical));
            Assert.False(closeup.InCloseup);
        }
    }
}
