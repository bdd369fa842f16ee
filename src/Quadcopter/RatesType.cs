/*
 * Converts stick deflection in [-1,1] into degrees per second with a per-axis curve read from
 * GameSettings. The center sensitivity sets the slope near the middle, max rate is reached at full
 * deflection, and expo bends the curve between the two.
 */
using System;
using GTA;
using GTA.Math;

namespace Quadcopter {
    internal class Rates {
        public RatesType Type { get; set; }
        public int Profile { get; set; }

        public enum RatesType {
            Betaflight, // 0
            Actual,
            Kiss
        };

        public Rates() {
            Type = RatesType.Actual;
            Profile = 0;
        }

        public float CalculateDegSecPitch(float inputP) {
            return getActualRates(inputP, GameSettings.Get.contActualCenterSensP, GameSettings.Get.contActualMaxRateP, GameSettings.Get.contActualExpoP);
        }
        public float CalculateDegSecRoll(float inputR) {
            return getActualRates(inputR, GameSettings.Get.contActualCenterSensR, GameSettings.Get.contActualMaxRateR, GameSettings.Get.contActualExpoR);
        }
        public float CalculateDegSecYaw(float inputY) {
            return getActualRates(inputY, GameSettings.Get.contActualCenterSensY, GameSettings.Get.contActualMaxRateY, GameSettings.Get.contActualExpoY);
        }

        //Actual
        private static float getActualRates(float input, float centerSensitivity, float maxRate, float expo) {
            float rcRateForFormula;
            // |x|*(x^5*expo + x*(1-expo)) keeps the sign of the input and equals ±1 at full
            // deflection.
            float expof = Math.Abs(input) * ((float)Math.Pow(input, 5) * expo + input * (1 - expo));
            // If max rate is below center sensitivity the extra term is 0 and the curve stays
            // linear.
            rcRateForFormula = Math.Max(0, maxRate - centerSensitivity);
            // Example: center 200, max 670, expo 0.5 and input 0.5 give expof ≈ 0.133, so 100 +
            // 470*0.133 ≈ 162 deg/s; input 1 gives exactly max.
            rcRateForFormula = input * centerSensitivity + rcRateForFormula * expof;

            return rcRateForFormula;
        }
    }
}
