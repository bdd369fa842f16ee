/*
 * Static helpers for on-screen text, degree/radian conversion, a heading from a vector's X and Y,
 * and quaternion-to-Euler conversion. The two Euler methods use the same formulas and differ only
 * in returning degrees or radians.
 */
using GTA;
using GTA.Math;
using GTA.UI;
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Quadcopter
{
    class Utils
    {
        public static void DrawText(int posx, int posy, string text)
        {

            // A new element is built on every call and drawn once, so it must be called every
            // frame to stay visible.
            TextElement t = new GTA.UI.TextElement(text, new PointF(posx, posy), 0.5f, System.Drawing.Color.White, GTA.UI.Font.ChaletComprimeCologne, Alignment.Left, true, true, 1000f);
            t.Enabled = true;
            t.Draw();
        }

        public static float DegToRad(float angle)
        {
            return ((float)Math.PI / 180.0f) * angle;
        }
        public static float RadToDeg(float angle)
        {
            return (180.0f / (float)Math.PI) * angle;
        }
        public static float GetHeading(in Vector3 v)
        {
            // Atan2 lies in (-180, 180], so the result lies in (0, 360]. Example: (0,-1,0) gives
            // atan2(0,1)=0, so 180; (1,0,0) gives 90+180=270.
            return 180.0f + RadToDeg((float)Math.Atan2(v.X, -v.Y));
        }
        // https://gamedev.stackexchange.com/questions/187857/how-do-i-get-the-pitch-yaw-roll-from-a-quaternion
        public static Vector3 QuaternionToEuler(Quaternion q) // returns Euler angles from a quaternion
        {
            // Expects a unit quaternion. If pitchSin leaves -1..1, Asin returns NaN for pitch. The
            // identity (0,0,0,1) gives (0,0,0).
            float yawSin = -2f * (q.X * q.Y - q.W * q.Z);
            float yawCos = (q.W * q.W) - (q.X * q.X) + (q.Y * q.Y) - (q.Z * q.Z);
            float pitchSin = 2f * (q.Y * q.Z + q.W * q.X);
            float rollSin = -2f * (q.X * q.Z - q.W * q.Y);
            float rollCos = (q.W * q.W) - (q.X * q.X) - (q.Y * q.Y) + (q.Z * q.Z);

            // angles are in radians. Convert to degrees if desired
            float pitch = (float)Math.Asin(pitchSin);
            float roll = (float)Math.Atan2(rollSin, rollCos);
            float yaw = (float)Math.Atan2(yawSin, yawCos);

            // The components are ordered pitch, roll, yaw, not by axis name.
            return new Vector3(RadToDeg(pitch), RadToDeg(roll), RadToDeg(yaw));
        }

        public static Vector3 QuaternionToEulerRad(Quaternion q) // returns Euler angles from a quaternion
        {
            float yawSin = -2f * (q.X * q.Y - q.W * q.Z);
            float yawCos = (q.W * q.W) - (q.X * q.X) + (q.Y * q.Y) - (q.Z * q.Z);
            float pitchSin = 2f * (q.Y * q.Z + q.W * q.X);
            float rollSin = -2f * (q.X * q.Z - q.W * q.Y);
            float rollCos = (q.W * q.W) - (q.X * q.X) - (q.Y * q.Y) + (q.Z * q.Z);
            float pitch = (float)Math.Asin(pitchSin);
            float roll = (float)Math.Atan2(rollSin, rollCos);
            float yaw = (float)Math.Atan2(yawSin, yawCos);

            // Same angles and order as QuaternionToEuler, left in radians; non-unit input can give
            // NaN pitch here too.
            return new Vector3(pitch, roll, yaw);
        }

    }
}
