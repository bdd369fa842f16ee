// Stand-in for SharpDX.DirectInput: device enumeration and joystick reading over one simulated game controller.
using System;
using System.Collections.Generic;

namespace SharpDX.DirectInput {
    public enum DeviceType {
        Joystick = 20,
        Gamepad = 21
    }

    [Flags]
    public enum DeviceEnumerationFlags {
        AllDevices = 0
    }

    public class DeviceInstance {
        public Guid InstanceGuid { get; internal set; }
        public DeviceType Type { get; internal set; }
    }

    public class JoystickState {
        public int X { get; set; }
        public int Y { get; set; }
        public int Z { get; set; }
        public int RotationX { get; set; }
        public int RotationY { get; set; }
        public int RotationZ { get; set; }
        public int[] Sliders { get; private set; } = new int[2];
        public bool[] Buttons { get; private set; } = new bool[128];

        internal JoystickState Copy() {
            JoystickState copy = (JoystickState)MemberwiseClone();
            copy.Sliders = (int[])Sliders.Clone();
            copy.Buttons = (bool[])Buttons.Clone();
            return copy;
        }
    }

    public class DirectInput {
        public DirectInput() {
        }

        /// <summary>
        /// The simulated controller, as a Gamepad, once the host has set it; nothing before.
        /// </summary>
        public IList<DeviceInstance> GetDevices(DeviceType deviceType, DeviceEnumerationFlags enumerationFlags) {
            List<DeviceInstance> devices = new List<DeviceInstance>();
            if (SimulatedController.IsAttached && deviceType == DeviceType.Gamepad) {
                devices.Add(new DeviceInstance { InstanceGuid = SimulatedController.InstanceGuid, Type = DeviceType.Gamepad });
            }
            return devices;
        }
    }

    public class Joystick {
        /// <summary>
        /// The device guid is ignored here, so every Joystick reads the one simulated controller;
        /// SharpDX instead creates the device for that guid and throws when no such device exists.
        /// </summary>
        public Joystick(DirectInput directInput, Guid deviceGuid) {
        }

        /// <summary>
        /// Acquire and Poll do nothing in this stub, while SharpDX gains access to the device and
        /// polls it; GetCurrentState reads SimulatedController's shared state directly.
        /// </summary>
        public void Acquire() {
        }

        public void Poll() {
        }

        /// <summary>
        /// A copy of the simulated controller's state.
        /// </summary>
        public JoystickState GetCurrentState() {
            return SimulatedController.State.Copy();
        }
    }

    /// <summary>
    /// The one simulated game controller, set by the host. Axes rest at 32767 (centre of 0..65535).
    /// </summary>
    public static class SimulatedController {
        public const int AxisCentre = 32767;

        internal static readonly Guid InstanceGuid = new Guid("6f1d2b61-d5a0-11cf-bfc7-444553540000");
        internal static readonly JoystickState State = new JoystickState {
            X = AxisCentre, Y = AxisCentre, Z = AxisCentre,
            RotationX = AxisCentre, RotationY = AxisCentre, RotationZ = AxisCentre
        };
        internal static bool IsAttached { get; private set; }

        static SimulatedController() {
            State.Sliders[0] = AxisCentre;
            State.Sliders[1] = AxisCentre;
        }

        /// <summary>
        /// Sets axis n (1..8: X, Y, Z, RotationX, RotationY, RotationZ, Sliders[0], Sliders[1]) to value (0..65535).
        /// </summary>
        public static void SetAxis(int n, int value) {
            if (n < 1 || n > 8)
                throw new ArgumentOutOfRangeException(nameof(n), n, "axis must be 1 to 8");
            if (value < 0 || value > 65535)
                throw new ArgumentOutOfRangeException(nameof(value), value, "axis value must be 0 to 65535");
            switch (n) {
                case 1: State.X = value; break;
                case 2: State.Y = value; break;
                case 3: State.Z = value; break;
                case 4: State.RotationX = value; break;
                case 5: State.RotationY = value; break;
                case 6: State.RotationZ = value; break;
                default: State.Sliders[n - 7] = value; break;
            }
            IsAttached = true;
        }

        /// <summary>
        /// Presses (down) or releases button n (0..127).
        /// </summary>
        public static void SetButton(int n, bool down) {
            if (n < 0 || n > 127)
                throw new ArgumentOutOfRangeException(nameof(n), n, "button must be 0 to 127");
            State.Buttons[n] = down;
            IsAttached = true;
        }
    }
}
