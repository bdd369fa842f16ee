/*
 * Base for PID controllers: three gains, all zero until set, plus Reset for subclass state.
 */
using GTA;
using GTA.Math;

namespace Quadcopter {
    abstract class PID {
        public float kP;
        public float kI;
        public float kD;

        public PID() {
            kP = kI = kD = 0;
        }

        public abstract void Reset();
    }
}
