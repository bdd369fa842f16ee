/*
 * Common contract for flight modes: Reset syncs to a state, Update takes four stick axes each
 * frame, then GetDesiredRot and GetThrottle read the results.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System.Windows.Forms;

namespace Quadcopter {
    abstract class DroneController {
        abstract public void Reset(in DroneState currentState);
        abstract public void Update(in DroneState currentState, float stick_left_x, float stick_left_y, float stick_right_x, float stick_right_y);
        abstract public Quaternion GetDesiredRot();
        abstract public float GetThrottle();
    }
}
