/*
 * Provides gamepad inputs through the Rewired library. LateUpdate binds to Rewired player 0 once
 * ReInput is ready. It then compares the player's last active controller with the one seen on the
 * previous call and publishes a RewiredControllerChangedMessage on the message bus when they
 * differ. Button and axis inputs are cached by their key fields, and half-axis "button" requests
 * share the axis cache with full-axis requests. Rumble drives the motors of the last active
 * controller when it is a joystick, either until changed or for a timed span through a coroutine
 * job.
 */
using System.Collections;
using System.Collections.Generic;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Raw;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Visual;
using UnityEngine;
using GalsaNia.GameCoreLib;
using GalsaNia.GameCoreLib.Jobs;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Jobs;
using GalsaNia.BlackMirror.Assets.Code.Scripts.Messages;
using Rewired;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.Input.Provider
{
    public class RewiredInputProvider : AbstractControllerInputProvider
    {
        #region Constants
        /// <summary>
        /// This dead zone is given to every axis input created here.
        /// </summary>
        private const float DEADZONE = .1f;
        #endregion

        #region Inputs

        /// <summary>
        /// Holds the controller seen on the previous LateUpdate. It starts null, so the first
        /// controller found is published as a change from null.
        /// </summary>
        private Controller _lastActiveController;
        private List<RewiredButtonInput> ButtonInputs = new List<RewiredButtonInput>();
        private List<RewiredAxisInput> AxisInputs = new List<RewiredAxisInput>();
        #endregion

        #region player
        /// <summary>
        /// Rewired Player
        /// </summary>
        public Player Player;
        #endregion

        #region Constructor
        public RewiredInputProvider()
        {
        }
        #endregion

        #region Methods
        public override bool HasAnyInput()
        {
            foreach (RewiredButtonInput input in ButtonInputs)
            {
                if (input.Active)
                    return true;
            }
            foreach (RewiredAxisInput input in AxisInputs)
            {
                if (input.Active)
                    return true;
            }
            return false;
        }

        public override AbstractInput GetButtonInput(ControllerInputButton button, bool inverted)
        { 
            RewiredButtonInput rewiredInput = ButtonInputs.Find(delegate (RewiredButtonInput buttonInput) { return buttonInput.Button == button && buttonInput.Inverted == inverted; });

            if (rewiredInput == null)
            {
                rewiredInput = new RewiredButtonInput(this, button, inverted);
                ButtonInputs.Add(rewiredInput);
            }
            return rewiredInput;
        }

        /// <summary>
        /// Uses one side of an axis as a button, sharing cached objects with GetAxisInput when the
        /// side is Both.
        /// </summary>
        public override AbstractInput GetButtonInput(ControllerInputAxis axis, AxisSide axisSide, bool inverted)
        {
            return GetRewiredAxisInput(axis, axisSide, inverted, DEADZONE);
        }

        public override AbstractInput GetAxisInput(ControllerInputAxis axis, bool inverted)
        {
            return GetRewiredAxisInput(axis, AxisSide.Both, inverted, DEADZONE);
        }

        private RewiredAxisInput GetRewiredAxisInput(ControllerInputAxis axis, AxisSide axisSide, bool inverted, float deadzone)
        {
            // The key is axis, side and inversion.
            RewiredAxisInput rewiredInput = AxisInputs.Find(delegate (RewiredAxisInput axisInput) { return axisInput.Axis == axis && axisInput.AxisSide == axisSide && axisInput.Inverted == inverted; });

            if (rewiredInput == null)
            {
                rewiredInput = new RewiredAxisInput(this, axis, axisSide, inverted, DEADZONE);
                AxisInputs.Add(rewiredInput);
            }
            return rewiredInput;
        }

        public override void LateUpdate()
        {
            // Player stays null until a LateUpdate runs after Rewired is ready. Until then no
            // change messages are sent and both Rumble overloads do nothing.
            if (Player == null && ReInput.isReady)
            {
                Player = Rewired.ReInput.players.GetPlayer(0);
                
            }
            
            //Check for changed controller of the rewired player
            if (Player != null && Player.controllers != null)
            {
                
                Rewired.Controller lastActiveController = Player.controllers.GetLastActiveController();

                // Compares by reference. The message carries the previous and the new controller.
                if (_lastActiveController != lastActiveController)
                    ServiceLocator.GetService<IMessageBus>().Publish(new RewiredControllerChangedMessage(this, _lastActiveController, lastActiveController));

                _lastActiveController = lastActiveController;
            }

            // Only axis inputs get a per-frame update; button inputs do not.
            foreach (RewiredAxisInput input in AxisInputs)
            {
                input.LateUpdate();
            }
        }
        #endregion
        public override void Rumble(float duration, float intensity)
        {
            // With no player, or when the last active controller is not a joystick (for example
            // the keyboard), no rumble happens.
            Rewired.Joystick stick = Player == null ? null : Player.controllers.GetLastActiveController() as Rewired.Joystick;
            if (stick != null)
            {
                // The coroutine job runs RumbleAsync, so the call returns at once.
                CoroutineJob job = ServiceLocator.GetService<IJobSystem>().CreateJob<CoroutineJob>("rumble");
                job.Operation = RumbleAsync(stick, duration, intensity);
            }
        }

        public override void Rumble(float intensity)
        {
            Rewired.Joystick stick = Player == null ? null : Player.controllers.GetLastActiveController() as Rewired.Joystick;
            if (stick != null)
            {
                // Both motors get the same intensity, and it stays until something else sets
                // vibration.
                stick.SetVibration(intensity,intensity);
            }
        }

        IEnumerator RumbleAsync(Rewired.Joystick stick, float duration, float intensity)
        {
            stick.SetVibration(intensity,intensity);
            // WaitForSecondsRealtime keeps the duration unaffected by Time.timeScale, so a paused
            // game still stops on time. Afterwards both motors are zeroed, including any rumble
            // started in the meantime.
            yield return new WaitForSecondsRealtime(duration);
            stick.SetVibration(0, 0);
        }


    }
}
