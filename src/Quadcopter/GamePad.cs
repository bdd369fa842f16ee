using System;
using System.Collections.Generic;
using GTA;
using SharpDX.DirectInput;

namespace Quadcopter {
    /// <summary>
    /// The pilot's sticks and buttons, read once a frame from the game's pad or a DirectInput
    /// controller and mapped as GameSettings says.
    /// </summary>
    internal class GamePad {
        // Buttons 0 to 15 of the game's pad; 16 is never down.
        private static readonly Control[] padButtons = {
            Control.FrontendAccept, Control.FrontendCancel, Control.FrontendX, Control.FrontendY,
            Control.FrontendLb, Control.FrontendRb, Control.FrontendLt, Control.FrontendRt,
            Control.FrontendSelect, Control.FrontendPause, Control.FrontendLs, Control.FrontendRs,
            Control.FrontendUp, Control.FrontendDown, Control.FrontendLeft, Control.FrontendRight
        };

        // Raw axes 1 to 8 in -1..1 (index 0 unused) and buttons 0 to 16 of this frame.
        private readonly float[] axes = new float[9];
        private readonly bool[] buttons = new bool[17];

        private DirectInput directInput;
        private Joystick joystick;

        public float StickLeft_X { get; private set; }
        public float StickLeft_Y { get; private set; }
        public float StickRight_X { get; private set; }
        public float StickRight_Y { get; private set; }

        public float RawStickLeft_X { get { return axes[1]; } }
        public float RawStickLeft_Y { get { return axes[2]; } }
        public float RawStickRight_X { get { return axes[3]; } }
        public float RawStickRight_Y { get { return axes[4]; } }

        /// <summary>
        /// Held state of the fire, unstuck, flip, camera and arm buttons, in that order.
        /// </summary>
        public bool[] RawButtons { get; } = new bool[5];

        /// <summary>
        /// Held: arming is a switch.
        /// </summary>
        public bool ButtonArm { get; private set; }
        // True only in the frame their button goes down.
        public bool ButtonFire { get; private set; }
        public bool ButtonUnstuck { get; private set; }
        public bool ButtonFlip { get; private set; }
        public bool ButtonCam { get; private set; }

        public void Update() {
            GameSettings set = GameSettings.Get;
            if (set.gamepadUseDirectInput)
                ReadDirectInput();
            else
                ReadGamePad();

            StickLeft_X = Stick(set.gamepadYawAxis, set.gamepadYawCenter, set.gamepadYawDeadband, set.gamepadInvYaw, set.gamepadYawSensitivity);
            StickLeft_Y = Stick(set.gamepadThrottleAxis, set.gamepadThrottleCenter, 0, set.gamepadInvThrottle, set.gamepadThrottleSensitivity);
            StickRight_X = Stick(set.gamepadRollAxis, set.gamepadRollCenter, set.gamepadRollDeadband, set.gamepadInvRoll, set.gamepadRollSensitivity);
            StickRight_Y = Stick(set.gamepadPitchAxis, set.gamepadPitchCenter, set.gamepadPitchDeadband, set.gamepadInvPitch, set.gamepadPitchSensitivity);

            bool fire = buttons[set.gamepadFireButton];
            bool unstuck = buttons[set.gamepadUnstuckButton];
            bool flip = buttons[set.gamepadFlipButton];
            bool cam = buttons[set.gamepadCamButton];
            ButtonArm = buttons[set.gamepadArmButton];
            // RawButtons still holds last frame's state here.
            ButtonFire = fire && !RawButtons[0];
            ButtonUnstuck = unstuck && !RawButtons[1];
            ButtonFlip = flip && !RawButtons[2];
            ButtonCam = cam && !RawButtons[3];
            RawButtons[0] = fire;
            RawButtons[1] = unstuck;
            RawButtons[2] = flip;
            RawButtons[3] = cam;
            RawButtons[4] = ButtonArm;
        }

        /// <summary>
        /// Raw axis less its centre, 0 within the deadband, negated if inverted, times the
        /// sensitivity, clamped to -1..1. Centre and deadband are in thousandths.
        /// </summary>
        private float Stick(int axis, int center, int deadband, bool inverted, float sensitivity) {
            float value = axes[axis] - center / 1000f;
            if (Math.Abs(value) <= deadband / 1000f)
                value = 0;
            if (inverted)
                value = -value;
            return Math.Max(-1f, Math.Min(1f, value * sensitivity));
        }

        private void ReadGamePad() {
            // The game reports stick up as negative; here up is positive.
            axes[1] = Game.GetControlValueNormalized(Control.FrontendAxisX);
            axes[2] = -Game.GetControlValueNormalized(Control.FrontendAxisY);
            axes[3] = Game.GetControlValueNormalized(Control.FrontendRightAxisX);
            axes[4] = -Game.GetControlValueNormalized(Control.FrontendRightAxisY);
            axes[5] = Game.GetControlValueNormalized(Control.FrontendLt);
            axes[6] = Game.GetControlValueNormalized(Control.FrontendRt);
            axes[7] = 0;
            axes[8] = 0;
            for (int i = 0; i < padButtons.Length; i++)
                buttons[i] = Game.IsControlPressed(padButtons[i]);
            buttons[16] = false;
        }

        private void ReadDirectInput() {
            Array.Clear(axes, 0, axes.Length);
            Array.Clear(buttons, 0, buttons.Length);
            if (joystick == null && !FindJoystick())
                return;

            joystick.Poll();
            JoystickState state = joystick.GetCurrentState();
            int[] raw = { state.X, state.Y, state.Z, state.RotationX, state.RotationY, state.RotationZ, state.Sliders[0], state.Sliders[1] };
            for (int i = 0; i < raw.Length; i++)
                axes[i + 1] = raw[i] / 65535f * 2 - 1;
            Array.Copy(state.Buttons, buttons, buttons.Length);
        }

        /// <summary>
        /// Acquires the first attached gamepad or joystick.
        /// </summary>
        private bool FindJoystick() {
            if (directInput == null)
                directInput = new DirectInput();
            foreach (DeviceType type in new[] { DeviceType.Gamepad, DeviceType.Joystick }) {
                IList<DeviceInstance> devices = directInput.GetDevices(type, DeviceEnumerationFlags.AllDevices);
                if (devices.Count > 0) {
                    joystick = new Joystick(directInput, devices[0].InstanceGuid);
                    joystick.Acquire();
                    return true;
                }
            }
            return false;
        }
    }
}
