/*
 * PID on vectors: error is soll - ist (e.g. ist (0,0,1) and soll (0,0,3) give (0,0,2)), the
 * integral sums errors per call, and the derivative is smoothed 0.2 old to 0.8 new.
 */
using GTA;
using GTA.Math;

namespace Quadcopter {
    class PID_Vect : PID {
        private Vector3 errorP;
        private Vector3 errorI;
        private Vector3 errorD;
        private Vector3 errorPOld;

        public PID_Vect() {
            Reset();
        }
        public override void Reset() {
            errorP = Vector3.Zero;
            errorI = Vector3.Zero;
            errorD = Vector3.Zero;
        }
        public void Update(Vector3 ist, Vector3 soll, float dT) {
            if (dT == 0) {
                return;
            }

            errorPOld = errorP;
            errorP = soll - ist;
            errorI += errorP;
            Vector3 errorDTemp = (errorP - errorPOld) / dT;
            errorD = 0.2f * (errorD + (4f * errorDTemp));
        }
        public Vector3 GetOutput() {
            return this.errorP * this.kP + this.errorI * this.kI + this.errorD * this.kD;
        }
    }
}
