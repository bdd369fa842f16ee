/*
 * Checks the flight, pad, sound and settings rules by setting fields on the shared Settings and
 * inputs on StandIn, building the object under test, and comparing its output with hand-worked
 * numbers. Pad tests write StandIn.Pad before a GamePad's Update. Physics tests place an entity
 * and advance frames with Run. Wave tests write a small RIFF file to a temp path, load it and
 * delete it. Settings are always set before the object is built or updated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GTA;
using GTA.Math;
using GTA.Native;
using SimpleUI;
using Xunit;
using CameraMode = Quadcopter.GameSettings.CameraMode;
using Control = GTA.Control;

namespace Quadcopter.Tests
{
    /// <summary>
    /// The rules the flight, the menu and the settings rest on: rates, pad mapping, wave files,
    /// settings files, PID and throttle.
    /// </summary>
    public class RuleTests : HostTest
    {
        /// <summary>
        /// Pitch uses each row as given, while roll gets twice the centre and max and yaw three
        /// times. A rate that scales with those two settings must therefore give exactly two and
        /// three times the pitch value. Row four sets a max below the centre and expects only 0.5 ×
        /// 70 = 35. The expo row shows expo 0.5 lowering the 185 of the first row to 114.6875.
        /// </summary>
        [Theory]
        [InlineData(0.5f, 70, 670, 0, 185)]
        [InlineData(-1, 70, 670, 0, -670)]
        [InlineData(0.5f, 70, 670, 0.5f, 114.6875f)]
        [InlineData(0.5f, 70, 50, 0, 35)]
        public void ActualRatesGiveEachAxisItsOwnDegreesPerSecond(float stick, float centre, float max, float expo, float degPerSec)
        {
            Settings.contActualCenterSensP = centre;
            Settings.contActualMaxRateP = max;
            Settings.contActualExpoP = expo;
            Settings.contActualCenterSensR = 2 * centre;
            Settings.contActualMaxRateR = 2 * max;
            Settings.contActualExpoR = expo;
            Settings.contActualCenterSensY = 3 * centre;
            Settings.contActualMaxRateY = 3 * max;
            Settings.contActualExpoY = expo;
            Rates rates = new Rates();

            Assert.Equal(degPerSec, rates.CalculateDegSecPitch(stick), 3);
            Assert.Equal(2 * degPerSec, rates.CalculateDegSecRoll(stick), 3);
            Assert.Equal(3 * degPerSec, rates.CalculateDegSecYaw(stick), 3);
        }

        /// <summary>
        /// The rows read centre and deadband in thousandths of full stick. A centre of 100 takes
        /// 0.1 off 0.3 to leave 0.2, and a deadband of 20 zeroes 0.015 yet passes 0.03 unshifted.
        /// Sensitivity 2 turns 0.3 into 0.6, while 0.8 would give 1.6 and is clamped to 1.
        /// </summary>
        [Theory]
        [InlineData(0.015f, 0, 20, false, 1, 0)]
        [InlineData(0.03f, 0, 20, false, 1, 0.03f)]
        [InlineData(0.3f, 100, 20, false, 1, 0.2f)]
        [InlineData(0.3f, 0, 20, true, 1, -0.3f)]
        [InlineData(0.3f, 0, 20, false, 2, 0.6f)]
        [InlineData(0.8f, 0, 20, false, 2, 1)]
        public void GamePadStickIsLessCentreZeroInDeadbandInvertedScaledAndClamped(float pad, int centre, int deadband, bool inverted, float sensitivity, float stick)
        {
            Settings.gamepadRollCenter = centre;
            Settings.gamepadRollDeadband = deadband;
            Settings.gamepadInvRoll = inverted;
            Settings.gamepadRollSensitivity = sensitivity;
            // With the default mapping, roll is read from the right stick's X axis, so
            // StickRight_X is the value under test.
            StandIn.Pad[Control.FrontendRightAxisX] = pad;
            GamePad gamepad = new GamePad();
            gamepad.Update();

            Assert.Equal(stick, gamepad.StickRight_X, 4);
        }

        [Fact]
        public void GamePadReadsTheMappedAxesWithStickUpPositiveAndNoThrottleDeadband()
        {
            // Axis 6 moves roll onto the right trigger, so StickRight_X should now carry the
            // trigger's 0.7.
            Settings.gamepadRollAxis = 6;
            StandIn.Pad[Control.FrontendRt] = 0.7f;
            StandIn.Pad[Control.FrontendAxisX] = 0.4f;
            // A pad reports up as negative, so -0.01 must come back as +0.01, not zero: no
            // deadband cuts this small a value on left Y.
            StandIn.Pad[Control.FrontendAxisY] = -0.01f;
            StandIn.Pad[Control.FrontendRightAxisY] = -0.5f;
            GamePad gamepad = new GamePad();
            gamepad.Update();

            Assert.Equal(0.7f, gamepad.StickRight_X, 4);
            Assert.Equal(0.4f, gamepad.StickLeft_X, 4);
            Assert.Equal(0.01f, gamepad.StickLeft_Y, 4);
            Assert.Equal(0.5f, gamepad.StickRight_Y, 4);
        }

        [Fact]
        public void GamePadButtonsActOnceAPressWhileArmIsHeld()
        {
            // Button 5 maps fire onto the right bumper, and the left bumper is pressed alongside
            // as arm.
            Settings.gamepadFireButton = 5;
            StandIn.Pad[Control.FrontendRb] = 1;
            StandIn.Pad[Control.FrontendLb] = 1;
            GamePad gamepad = new GamePad();
            gamepad.Update();
            Assert.True(gamepad.ButtonFire && gamepad.ButtonArm);
            Assert.False(gamepad.ButtonUnstuck || gamepad.ButtonFlip || gamepad.ButtonCam);

            // On a second Update with both still held, fire is edge-triggered and clears, while
            // arm and both raw button slots report the held state.
            gamepad.Update();
            Assert.False(gamepad.ButtonFire);
            Assert.True(gamepad.ButtonArm && gamepad.RawButtons[0] && gamepad.RawButtons[4]);

            // Releasing for one Update rearms the edge, so the next press fires again.
            StandIn.Pad[Control.FrontendRb] = 0;
            gamepad.Update();
            StandIn.Pad[Control.FrontendRb] = 1;
            gamepad.Update();
            Assert.True(gamepad.ButtonFire);
        }

        /// <summary>
        /// Writes a minimal RIFF WAVE file to a new temp path and returns that path, which the
        /// caller deletes. Format, channels and bits go into the fmt chunk as given, so bad layouts
        /// can be built on purpose.
        /// </summary>
        static string WaveFile(int format, int channels, int bits, bool withData)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("RIFFxxxxWAVE"));
            // A LIST chunk comes before fmt, so the reader must skip chunks it does not use. It
            // declares 3 bytes but 4 follow, since RIFF pads odd chunk sizes to an even length.
            w.Write(Encoding.ASCII.GetBytes("LIST"));
            w.Write(3);
            w.Write(new byte[4]);
            w.Write(Encoding.ASCII.GetBytes("fmt "));
            // This is the 16-byte fmt body: format tag, channels, sample rate, byte rate, block
            // align and bits per sample. For 2 channels at 16 bits, the byte rate is 22050 × 2 ×
            // 16 / 8 = 88200 and the block align is 4.
            w.Write(16);
            w.Write((short)format);
            w.Write((short)channels);
            w.Write(22050);
            w.Write(22050 * channels * bits / 8);
            w.Write((short)(channels * bits / 8));
            w.Write((short)bits);
            // Leaving out the data chunk gives a file with a format but no samples.
            if (withData)
            {
                w.Write(Encoding.ASCII.GetBytes("data"));
                w.Write(4);
                w.Write(new byte[] { 1, 2, 3, 4 });
            }
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, stream.ToArray());
            return path;
        }

        /// <summary>
        /// Format tag 1 is PCM, and each row pairs a channel count and bit depth with the AL format
        /// the reader should pick.
        /// </summary>
        [Theory]
        [InlineData(1, 8, ALFormat.Mono8)]
        [InlineData(1, 16, ALFormat.Mono16)]
        [InlineData(2, 8, ALFormat.Stereo8)]
        [InlineData(2, 16, ALFormat.Stereo16)]
        public void WaveFileReadsItsFormatAndSamplesPastOtherChunks(int channels, int bits, ALFormat format)
        {
            string path = WaveFile(1, channels, bits, true);
            WaveFileData wave = new WaveFileData();
            wave.LoadFromFile(path);
            File.Delete(path);

            Assert.Equal(format, wave.SoundFormat);
            Assert.Equal(22050, wave.SampleRate);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, wave.Data);
        }

        /// <summary>
        /// Each row breaks one thing. Format tag 3 is not PCM, 3 channels and 24 bits have no
        /// matching AL format, and the last row writes no data chunk.
        /// </summary>
        [Theory]
        [InlineData(3, 1, 16, true)]
        [InlineData(1, 3, 16, true)]
        [InlineData(1, 1, 24, true)]
        [InlineData(1, 1, 16, false)]
        public void WaveFileRefusesNonPcmUnsupportedLayoutsAndMissingData(int format, int channels, int bits, bool withData)
        {
            string path = WaveFile(format, channels, bits, withData);
            Assert.Throws<InvalidDataException>(() => new WaveFileData().LoadFromFile(path));
            File.Delete(path);
        }

        [Fact]
        public void SettingsLoadKeepsValuesWithoutAFileAndLoadsWhatSaveWrote()
        {
            // A fresh empty folder becomes the current directory, so the settings file is read and
            // written there and does not exist at first.
            string game = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(game);
            Directory.SetCurrentDirectory(game);
            GameSettings set = Settings;
            set.camDrone1FOV = 100;
            // With no file present, loading must leave the value set in memory alone.
            set.LoadSettings();
            Assert.Equal(100, set.camDrone1FOV);

            set.camMode = CameraMode.Follow;
            set.pidP = 2.5f;
            set.showReticle = true;
            set.SaveSettings();
            // Every value is changed after saving, so each assert below passes only if load read
            // it back from the file, including the FOV saved as 100.
            set.camDrone1FOV = 60;
            set.camMode = CameraMode.FirstPerson;
            set.pidP = 8;
            set.showReticle = false;
            set.LoadSettings();

            Assert.Equal(100, set.camDrone1FOV);
            Assert.Equal(CameraMode.Follow, set.camMode);
            Assert.Equal(2.5f, set.pidP);
            Assert.True(set.showReticle);
            // The current directory moves back before the delete, because Windows cannot remove a
            // folder that is the current directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Directory.Delete(game, true);
        }

        [Fact]
        public void DragIsDragCoefTimesSpeedSquaredAgainstTheMotion()
        {
            Press(System.Windows.Forms.Keys.F5);
            Entity collider = Collider;
            // The collider is placed high up and moving level at speed 10, a 6-8-10 triangle, so
            // its X and Y change over one frame is compared with drag.
            collider.Position = new Vector3(0, 0, 100);
            Vector3 velocity = new Vector3(6, -8, 0);
            collider.Velocity = velocity;
            Run(1);

            // dragCoef × droneMaxVel² equals sqrt(maxThrust² − gForce²). That is the level part of
            // full thrust when its vertical part carries gForce.
            float gForce = 20 * Settings.physxGScale, maxThrust = gForce * (1 + Settings.droneMaxRelLoad);
            float dragCoef = (float)Math.Sqrt(maxThrust * maxThrust - gForce * gForce) / (Settings.droneMaxVel * Settings.droneMaxVel);
            // Velocity change over the frame time gives the acceleration. Drag is −dragCoef × |v|
            // × v, so with |v| = 10, X expects −dragCoef × 10 × 6 and Y expects +dragCoef × 10 ×
            // 8.
            Vector3 change = (collider.Velocity - velocity) / StandIn.FrameTime;
            Assert.Equal(-dragCoef * 10 * 6, change.X, 3);
            Assert.Equal(dragCoef * 10 * 8, change.Y, 3);

            // Called directly, the calculator gives a force opposite the velocity in the same 6 :
            // 8 ratio, −3.6 and 4.8.
            Vector3 force = new DroneForceCalculator(1, Vector3.Zero, velocity, Quaternion.Identity).CalculateForce(0, 1, 1);
            Assert.Equal(-0.6f * 6, force.X, 4);
            Assert.Equal(0.6f * 8, force.Y, 4);
        }

        [Fact]
        public void AStrongMomentumTurnsTheEntityAtOnce()
        {
            Prop prop = World.CreateProp(new Model("prop_cs_phone_01"), new Vector3(0, 0, 10), true, false);
            Function.Call(Hash.SET_OBJECT_PHYSICS_PARAMS, prop, 1f, 0f);
            // A unit momentum about Z is applied once, before a single frame runs.
            NativesExtended_ENTITY.APPLY_MOMENTUM_TO_ENTITY(prop, Vector3.UnitZ, 0, true, true);
            Run(1);

            // As an impulse it sets the turn rate to 1 rad/s at once, less the stand-in's damping.
            Assert.Equal(0.98f * StandIn.FrameTime, prop.Quaternion.Angle, 4);
        }

        [Fact]
        public void FollowCameraListenerFacesWhereTheCameraLooks()
        {
            // After one Update, the rotation from GetQuaternion must turn the forward axis UnitY
            // onto the line from the camera to the target.
            FollowPointCam follow = new FollowPointCam(3);
            Vector3 target = new Vector3(10, 10, 5);
            follow.Update(target);

            Vector3 look = follow.GetQuaternion() * Vector3.UnitY;
            Vector3 expected = (target - follow.cam.Position).Normalized;
            Assert.True((look - expected).Length() < 1e-4f, $"looks along {look}, camera along {expected}");
        }

        [Fact]
        public void EnumNextAndPreviousWrapAtTheEnds()
        {
            // FirstPerson is followed by ThirdPerson and PlayerDynamic is last. Next from
            // PlayerDynamic therefore wraps to FirstPerson, and Previous from FirstPerson wraps to
            // PlayerDynamic.
            Assert.Equal(CameraMode.ThirdPerson, CameraMode.FirstPerson.Next());
            Assert.Equal(CameraMode.FirstPerson, CameraMode.PlayerDynamic.Next());
            Assert.Equal(CameraMode.PlayerDynamic, CameraMode.FirstPerson.Previous());
            Assert.Equal(CameraMode.Follow, CameraMode.PlayerDynamic.Previous());
        }

        [Fact]
        public void SplitOnBreaksBeforeTheLimitAtWordEndsAndNewlines()
        {
            // "the quick" is 9 characters and adding " brown" would pass 10, so the break falls at
            // that space. A newline breaks even when the line fits, and null gives an empty
            // result.
            Assert.Equal(new[] { "the quick", "brown fox" }, "the quick brown fox".SplitOn(10));
            Assert.Equal(new[] { "ab", "cd" }, "ab\ncd".SplitOn(10));
            Assert.Empty(((string)null).SplitOn(10));
        }

        [Fact]
        public void PidQuatOutputsGainsTimesErrorAxisAngleItsRawSumAndSmoothedChange()
        {
            PID_Quat pid = new PID_Quat();
            // Sets the three gains and reads Z, so each call isolates one term of the same stored
            // state.
            float Output(float p, float i, float d)
            {
                pid.kP = p;
                pid.kI = i;
                pid.kD = d;
                return pid.GetOutput().Z;
            }
            // The error is a 0.1 rad turn about Z with a time step of 0.5, so every term shows up
            // in Z alone.
            Quaternion target = Quaternion.RotationAxis(Vector3.UnitZ, 0.1f);

            pid.Update(Quaternion.Identity, target, 0.5f);
            Assert.Equal(0.1f, Output(1, 0, 0), 4);
            Assert.Equal(0.1f, Output(0, 1, 0), 4);
            Assert.Equal(0.16f, Output(0, 0, 1), 4);

            // With the same error again, the sum grows to 0.2. With no change in the error, D
            // decays to 0.2 × 0.16 = 0.032.
            pid.Update(Quaternion.Identity, target, 0.5f);
            Assert.Equal(0.2f, Output(0, 1, 0), 4);
            Assert.Equal(0.032f, Output(0, 0, 1), 4);

            // A zero time step leaves the stored error as it was, so P still reads 0.1 although
            // the target now matches.
            pid.Update(Quaternion.Identity, Quaternion.Identity, 0);
            Assert.Equal(0.1f, Output(1, 0, 0), 4);

            pid.Reset();
            Assert.Equal(0, Output(1, 1, 0), 4);
        }

        [Theory]
        [InlineData(true, -1, 0)]
        [InlineData(true, 0, 0.5f)]
        [InlineData(true, 1, 1)]
        [InlineData(false, -0.5f, 0)]
        [InlineData(false, 0.5f, 0.5f)]
        public void AcroThrottleMapsTheStickAsNoThrustDownSays(bool noThrustDown, float stick, float throttle)
        {
            // With noThrustDown, the stick range −1..1 maps onto 0..1, so centre gives 0.5.
            // Without it, negative stick gives 0 and positive stick passes straight through.
            Settings.droneNoThrustDown = noThrustDown;
            DroneControllerAcro controller = new DroneControllerAcro(new Rates());
            // Only the stick value varies between rows, and the other inputs stay zero.
            controller.Update(new DroneState(), 0, stick, 0, 0);

            Assert.Equal(throttle, controller.GetThrottle(), 5);
        }
    }
}
