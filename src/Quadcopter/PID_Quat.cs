/*
 * PID on orientation. The error is the rotation from the current orientation (ist) to the target
 * (soll), written as axis times angle. The integral adds that error on every call without scaling
 * by dT, and the derivative is smoothed; GetOutput weights the three terms by their gains.
 */
using System;
using GTA;
using GTA.Math;

namespace Quadcopter {
    class PID_Quat : PID {
        private Vector3 errorP;
        private Vector3 errorI;
        private Vector3 errorD;
        private Vector3 errorPOld;

        public PID_Quat() {
            Reset();
        }

        public override void Reset() {
            errorP = Vector3.Zero;
            errorI = Vector3.Zero;
            errorD = Vector3.Zero;
        }
        public void Update(Quaternion ist, Quaternion soll, float dT) {
            // A zero dT would divide by zero in the derivative.
            if (dT == 0) {
                return;
            }

            Quaternion error = Quaternion.Conjugate(ist) * soll;
            error.Normalize();

            errorPOld = errorP;
            errorP = error.Axis * error.Angle;
            errorI += errorP;
            Vector3 errorDTemp = (errorP - errorPOld) / dT;
            // Blends 0.2 of the old derivative with 0.8 of the new one; e.g. old 0 and new 10 give
            // 8.
            errorD = 0.2f * (errorD + (4f * errorDTemp));
        }
        public Vector3 GetOutput() {
            return this.errorP * this.kP + this.errorI * this.kI + this.errorD * this.kD;
        }
    }
}
