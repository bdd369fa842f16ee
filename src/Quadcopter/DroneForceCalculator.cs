using GTA;
using GTA.Math;

namespace Quadcopter
{
    // Simulation Parameters. Adjust here for slightly more or less difficulty

    public class DroneForceCalculator
    {
        public float mass;
        public Vector3 gravity;
        public Vector3 velocity;
        public Quaternion orientation;

        public DroneForceCalculator(float mass, Vector3 gravity, Vector3 velocity, Quaternion orientation)
        {
            this.mass = mass;
            // Gravity is always 9.8 straight down, whatever is passed.
            this.gravity = -Vector3.WorldUp * 9.8f;
            this.velocity = velocity;
            this.orientation = orientation;
        }

        /// <summary>
        /// Calculate total force on the drone
        /// </summary>
        /// <param name="throttle">Current drone throttle ratio [-1..1]</param>
        /// <param name="motorPower">Current drone Power ratio [0..1]</param>
        /// <param name="gravityMultiplier">Gravity on the drone</param>
        /// <returns></returns>
        public Vector3 CalculateForce(float throttle, float motorPower, float gravityMultiplier)
        {
            float dragCoeff = 0.6f;

            // Thrust is along the drone's up axis. With throttle 1, power 1 and mass 1 it is 9.8,
            // which cancels gravity at multiplier 1.
            Vector3 thr = (orientation * Vector3.WorldUp).Normalized * throttle * 9.8f * motorPower / mass;
            // Gravity scales with mass while thrust divides by it, so the two balance only at mass
            // 1.
            Vector3 grav = Vector3.WorldDown * 9.8f * mass * gravityMultiplier;
            // Drag is linear in velocity, with coefficient 0.6, against the motion.
            Vector3 drag = this.velocity * -dragCoeff;
            return thr + grav + drag;
        }
    }
}
