/*
 * Acro mode: the sticks command rotation rates rather than angles. Each Update turns those rates
 * into degrees for the last frame, composes that step onto an accumulated target orientation, and
 * converts the throttle stick. Reset snaps the target to the drone's current rotation, and Rates
 * supplies the stick-to-deg/s curve.
 */
using System;
using GTA;
using GTA.Math;

namespace Quadcopter {
    //Acro Mode
    class DroneControllerAcro : DroneController {
        /// <summary>
        /// Accumulated target orientation; it is identity until Reset runs.
        /// </summary>
        private Quaternion endRot;
        private float contThrottle;
        private Rates rates;


        public DroneControllerAcro(Rates rates) {
            this.endRot = Quaternion.Identity;
            this.rates = rates;
        }

        override public void Reset(in DroneState currentState) {
            this.endRot = currentState.rot;
        }

        override public void Update(in DroneState currentState, float stick_left_x, float stick_left_y, float stick_right_x, float stick_right_y) {
            // Read Stick inputs from 
            float contPitch         = -stick_right_y;   // [-1 - 1]
            float contRoll          = stick_right_x;    // [-1 - 1]
            float contYaw           = -stick_left_x;    // [-1 - 1]
            float contThrottle_raw  = stick_left_y;     // [-1  0]
            if (GameSettings.Get.droneNoThrustDown) {
                // Maps [-1,1] to [0,1]: -1 gives 0, centre gives 0.5 and full gives 1. Otherwise
                // raw values below 0 are clamped to 0 just below.
                this.contThrottle = (contThrottle_raw + 1) / 2;
            } else {
                this.contThrottle = contThrottle_raw;
            }
            if (this.contThrottle < 0) {
                this.contThrottle = 0;
            }
            // Convert Input to DegSecs
            float rotSpeedYaw = this.rates.CalculateDegSecYaw(contYaw);
            float rotSpeedRoll = this.rates.CalculateDegSecRoll(contRoll);

            //Calculate Quaternion from DegSecs [x, y, z]
            Vector3 angVel = (new Vector3(this.rates.CalculateDegSecPitch(contPitch), rotSpeedRoll, rotSpeedYaw))*Game.LastFrameTime;
            float magnitude = angVel.Length();

            Quaternion desiredAngularVelocity;
            // With sticks centred there is no axis to normalise, so the step is the identity and
            // the target holds.
            if (magnitude == 0f) {
                desiredAngularVelocity = Quaternion.Identity;
            } else {
                // Convert back to angle
                angVel /= magnitude;
                magnitude = Utils.DegToRad(magnitude);
                desiredAngularVelocity = new Quaternion(angVel, magnitude);
            }


            // Apply rotation
            this.endRot = this.endRot * desiredAngularVelocity;

        }
            

        override public Quaternion GetDesiredRot() {
            return endRot;
        }
        override public float GetThrottle() {
            return this.contThrottle;
        }

    }
}
