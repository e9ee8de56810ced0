// Stand-in for Rewired: Joystick, a connected pad that keeps the vibration it was given.
using System;
using UnityEngine;

namespace Rewired
{
    public sealed class Joystick : Controller
    {
        internal Joystick(int id, string name, Guid hardwareTypeGuid) : base(id, name, ControllerType.Joystick)
        {
            this.hardwareTypeGuid = hardwareTypeGuid;
        }

        public Guid hardwareTypeGuid { get; private set; }

        public float vibrationLeftMotor { get; set; }

        public float vibrationRightMotor { get; set; }

        /// <summary>
        /// This only stores the clamped levels; Rewired sends them to the pad's motors.
        /// </summary>
        public void SetVibration(float leftMotorLevel, float rightMotorLevel)
        {
            vibrationLeftMotor = Mathf.Clamp01(leftMotorLevel);
            vibrationRightMotor = Mathf.Clamp01(rightMotorLevel);
        }
    }
}
