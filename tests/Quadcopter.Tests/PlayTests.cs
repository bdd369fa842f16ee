using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using SharpDX.DirectInput;
using Xunit;
using CameraMode = Quadcopter.GameSettings.CameraMode;
using Control = GTA.Control;

namespace Quadcopter.Tests
{
    /// <summary>
    /// Drives the mod as a player does through the host: keys, pad controls and frames.
    /// </summary>
    public class PlayTests : HostTest
    {
        [Fact]
        public void F5StartsDroneModeWithItsPartsPilotBlipAndFirstPersonCamera()
        {
            Press(Keys.F5);

            // Counts only attached entities, so a part that was created but left loose in the
            // world fails its count below.
            int Attached(string model) => StandIn.Entities.Count(e => e.Model.Name == model && e.IsAttached());
            Assert.NotNull(Collider);
            Assert.Equal(1, Attached("prop_c4_final"));
            Assert.Equal(4, Attached("prop_microphone_02"));
            Assert.Equal(4, Attached("p_ld_frisbee_01"));
            Assert.Equal(1, Attached("prop_controller_01"));
            Assert.Equal(2, StandIn.Entities.OfType<Ped>().Count());
            Assert.Contains(StandIn.Blips, b => b.Entity == Collider);
            Assert.Equal(Settings.camDrone1FOV, World.RenderingCamera.FieldOfView);
            Assert.True(World.RenderingCamera.Position.DistanceTo(Collider.Position) < 0.1f);
            Ped player = Game.Player.Character;
            Assert.False(player.IsVisible || player.IsCollisionEnabled);
            Assert.True(player.IsPositionFrozen && player.IsInvincible);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void F5WithAModelThatCannotLoadBuildsNoDroneAndNotifies()
        {
            // A missing model makes Model.IsLoaded false, so World.CreateProp returns null for
            // that part; the mod must remove what it already built, leave the player untouched and
            // notify once, even after ten more frames.
            StandIn.MissingModels.Add("p_ld_frisbee_01");
            Press(Keys.F5);
            Run(10);

            Assert.Equal(new Entity[] { Game.Player.Character }, StandIn.Entities);
            Assert.Single(StandIn.Notifications);
            Assert.Null(World.RenderingCamera);
            Assert.True(Game.Player.Character.IsVisible);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void ThrottleUpClimbsAndZeroThrottleFallsBackToTheGround()
        {
            Press(Keys.F5);
            float start = Collider.Position.Z;

            // Sticks report up as negative, so -1 on FrontendAxisY is full throttle and +1 below
            // is zero throttle.
            StandIn.Pad[Control.FrontendAxisY] = -1;
            Run(60);
            Assert.True(Collider.Position.Z > start + 10, "climbed to " + Collider.Position.Z);

            StandIn.Pad[Control.FrontendAxisY] = 1;
            Run(600);
            Assert.Equal(0, Collider.Position.Z);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void RollPitchAndYawSticksTurnTheDroneAsTheRatesSay()
        {
            Settings.pidEnable = false;
            Press(Keys.F5);
            // A short climb lifts the drone off the ground, and then the throttle stick is
            // centred; the drone must still be level before any turn.
            StandIn.Pad[Control.FrontendAxisY] = -1;
            Run(30);
            StandIn.Pad[Control.FrontendAxisY] = 0;
            Quaternion expected = Quaternion.Identity;
            AssertRotation(expected, DroneRotation);

            // deg/s = x * 70 + 600 * |x| * x; pad sticks report up as negative.
            var turns = new (Control control, float pad, Vector3 axis, float degPerSec)[]
            {
                (Control.FrontendRightAxisX, 0.5f, Vector3.UnitY, 185),
                (Control.FrontendRightAxisY, -0.25f, Vector3.UnitX, -55),
                (Control.FrontendAxisX, 1, Vector3.UnitZ, -670),
            };
            foreach (var turn in turns)
            {
                StandIn.Pad[turn.control] = turn.pad;
                Run(6);
                StandIn.Pad[turn.control] = 0;
                // Dividing by 10 counts the six frames as a tenth of a second, which holds only
                // for 1/60 s frames; each stick is zeroed after its run, so every turn adds onto
                // the last.
                expected = expected * Quaternion.RotationAxis(turn.axis, turn.degPerSec / 10 * (float)Math.PI / 180);
                AssertRotation(expected, DroneRotation);
            }
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void RollingRightAndLeftSlideTheDroneEqualAndOppositeWays()
        {
            // Each call resets the host and reloads the mod, so both directions start fresh: climb
            // 60 frames, roll 10, then coast 120 with centred sticks before the velocity is read.
            Vector3 Slide(float roll)
            {
                StandIn.Reset();
                StandIn.Load(typeof(Main).Assembly);
                Press(Keys.F5);
                StandIn.Pad[Control.FrontendAxisY] = -1;
                Run(60);
                StandIn.Pad[Control.FrontendAxisY] = 0;
                StandIn.Pad[Control.FrontendRightAxisX] = roll;
                Run(10);
                StandIn.Pad[Control.FrontendRightAxisX] = 0;
                Run(120);
                return Collider.Velocity;
            }
            Vector3 right = Slide(0.5f), left = Slide(-0.5f);

            Assert.True(right.X > 5, "right roll: " + right);
            Assert.Equal(right.X, -left.X, 2);
            Assert.Equal(right.Z, left.Z, 2);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void ArmingIsRefusedWithThrottleUpAcceptedWithThrottleLowAndEndsOnRelease()
        {
            // With arming on, holding FrontendLb with the throttle already up is refused; the
            // throttle must go low first (two frames here), and releasing the button disarms
            // within one frame.
            Settings.droneArming = true;
            Press(Keys.F5);
            Run(60);
            Assert.True(Drawn("DISARMED"));

            StandIn.Pad[Control.FrontendLb] = 1;
            StandIn.Pad[Control.FrontendAxisY] = -1;
            Run(30);
            Assert.True(Drawn("DISARMED"));
            Assert.Equal(0, Collider.Position.Z);

            StandIn.Pad[Control.FrontendAxisY] = 1;
            Run(2);
            StandIn.Pad[Control.FrontendAxisY] = -1;
            Run(30);
            Assert.False(Drawn("DISARMED"));
            Assert.True(Collider.Position.Z > 1);

            StandIn.Pad[Control.FrontendLb] = 0;
            Run(1);
            Assert.True(Drawn("DISARMED"));
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void ButtonsFireUnstuckFlipAfterAGroundTouchAndStepTheCamera()
        {
            // Holds the button for one frame and releases it for one, so it is down and up again
            // before the next step.
            void Tap(Control button)
            {
                StandIn.Pad[button] = 1;
                Run(1);
                StandIn.Pad[button] = 0;
                Run(1);
            }
            Settings.pidEnable = false;
            Press(Keys.F5);

            float droneY = Collider.Position.Y;
            Tap(Control.FrontendAccept);
            // The regex reads the Y of the first vector in the record, which World.ShootBullet
            // writes as the source; with the drone level and facing +Y, the shot must start more
            // than 4 ahead.
            Match shot = Regex.Match(StandIn.Bullets.Single(), @"^X:\S+ Y:(\S+)");
            Assert.True(float.Parse(shot.Groups[1].Value, CultureInfo.InvariantCulture) > droneY + 4, StandIn.Bullets[0]);

            // Ten frames of roll tilt the drone, so the unstuck tap has something to undo: it must
            // lift the collider by 1.5 and level it.
            StandIn.Pad[Control.FrontendRightAxisX] = 1;
            Run(10);
            StandIn.Pad[Control.FrontendRightAxisX] = 0;
            float height = Collider.Position.Z;
            Tap(Control.FrontendCancel);
            Assert.Equal(height + 1.5f, Collider.Position.Z, 1);
            AssertRotation(Quaternion.Identity, DroneRotation);

            // A flip asked for in the air changes nothing; after 300 frames of zero throttle the
            // drone is down, and the same tap turns its up axis downward.
            Tap(Control.FrontendX);
            AssertRotation(Quaternion.Identity, DroneRotation);
            StandIn.Pad[Control.FrontendAxisY] = 1;
            Run(300);
            Tap(Control.FrontendX);
            Assert.True((DroneRotation * Vector3.UnitZ).Z < -0.99f, "not flipped: " + DroneRotation);

            Press(Keys.F5, Keys.F5);
            Camera firstPerson = World.RenderingCamera;
            Tap(Control.FrontendY);
            Assert.Equal(CameraMode.ThirdPerson, Settings.camMode);
            Assert.NotSame(firstPerson, World.RenderingCamera);
            // The menu reloads the settings file on entry; the mode the button chose is in it.
            Press(Keys.F5, Keys.F5);
            Tap(Control.FrontendY);
            Assert.Equal(CameraMode.Follow, Settings.camMode);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void CameraMenuModesEachRenderAndPlayerDynamicFieldOfViewFollowsTheDistance()
        {
            StandIn.Pad[Control.FrontendAxisY] = 1;
            // Zero throttle keeps the drone grounded; the keys open the menu and enter the row
            // where Right steps the camera mode.
            Press(Keys.F5, Keys.F5, Keys.Down, Keys.Enter);
            var cameras = new List<Camera> { World.RenderingCamera };

            Press(Keys.Right);
            Assert.Equal(CameraMode.ThirdPerson, Settings.camMode);
            Vector3 behind = World.RenderingCamera.Position - Collider.Position;
            Assert.InRange(behind.Y, -1.1f, -0.8f);
            cameras.Add(World.RenderingCamera);

            Press(Keys.Right);
            Run(120);
            Assert.Equal(CameraMode.Follow, Settings.camMode);
            Assert.InRange(World.RenderingCamera.Position.DistanceTo(Collider.Position), 2.9f, 3.1f);
            cameras.Add(World.RenderingCamera);

            Press(Keys.Right);
            Assert.Equal(CameraMode.PlayerDynamic, Settings.camMode);
            Ped pilot = StandIn.Entities.OfType<Ped>().Last();
            Assert.Equal(pilot.Position + new Vector3(0, 0, 0.8f), World.RenderingCamera.Position);
            cameras.Add(World.RenderingCamera);
            Assert.Equal(4, cameras.Distinct().Count());

            // Climbing for 60 frames moves the drone away from the pilot, and the Player Dynamic
            // field of view must narrow by more than 10 degrees.
            float near = World.RenderingCamera.FieldOfView;
            StandIn.Pad[Control.FrontendAxisY] = -1;
            Run(60);
            Assert.True(World.RenderingCamera.FieldOfView < near - 10, $"{near} -> {World.RenderingCamera.FieldOfView}");

            // A stored Player Dynamic mode renders the pilot's camera from the start.
            Press(Keys.F5, Keys.F5, Keys.Back, Keys.Up, Keys.Up, Keys.Enter, Keys.Enter, Keys.F5);
            pilot = StandIn.Entities.OfType<Ped>().Last();
            Assert.Equal(pilot.Position + new Vector3(0, 0, 0.8f), World.RenderingCamera.Position);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void MenuKeysChangeAValueUpToItsClampClosingSavesAndTheNextDroneModeLoadsIt()
        {
            // The first F5 starts drone mode and the second opens the menu.
            Press(Keys.F5, Keys.F5);
            Assert.True(Drawn("Quadcopter-Redux"));

            Press(Keys.Down, Keys.Enter, Keys.Down);
            // Thirty-five presses are more than the range needs, so the value must stop at its
            // clamp of 120, with the drawn row, the setting and the live camera all agreeing.
            for (int i = 0; i < 35; i++)
                Press(Keys.Right);
            Assert.Equal(120, Settings.camDrone1FOV);
            Assert.True(Drawn("< 120 >"));
            Assert.Equal(120, World.RenderingCamera.FieldOfView);

            Press(Keys.F5);
            Assert.Contains("<camDrone1FOV>120</camDrone1FOV>", File.ReadAllText(SettingsFile));

            Press(Keys.F5, Keys.Back, Keys.Up, Keys.Up, Keys.Enter, Keys.Enter);
            Assert.Null(Collider);
            // The in-memory value is set back to 90, so seeing 120 afterward shows that the next
            // drone mode read the saved file.
            Settings.camDrone1FOV = 90;
            Press(Keys.F5);
            Assert.Equal(120, World.RenderingCamera.FieldOfView);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void ControlSubmenuDrawsTheRateCurveAndGamepadSubmenuTheAxisMonitorUntilLeft()
        {
            // With pitch inverted and the right stick at -0.5, the control submenu draws the PITCH
            // curve but not the gamepad monitor's FIRE label.
            Settings.gamepadInvPitch = true;
            StandIn.Pad[Control.FrontendRightAxisY] = -0.5f;
            Press(Keys.F5, Keys.F5, Keys.Down, Keys.Down, Keys.Enter);
            Assert.True(Drawn("PITCH"));
            Assert.False(Drawn("FIRE"));
            // The live pitch dot (green, three times a curve dot) sits at the inverted stick, -0.5.
            StandIn.Rect dot = StandIn.Last.Rects.Single(r => r.Height > 0.02f && r.Color.G == 255 && r.Color.R == 0);
            Assert.True(dot.X < 0.6f, "live dot at " + dot.X);

            // Back leaves the control submenu and removes its curve; two rows lower, the gamepad
            // submenu shows FIRE until F5 closes the menu.
            Press(Keys.Back);
            Assert.False(Drawn("PITCH"));

            Press(Keys.Down, Keys.Down, Keys.Enter);
            Assert.True(Drawn("FIRE"));

            Press(Keys.F5);
            Assert.False(Drawn("FIRE"));
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void VisualSettingsHideTheHudAndOsdAndShowTheReticleAndStickValues()
        {
            bool Osd() => StandIn.Last.Texts.Any(t => t.Caption.StartsWith("SPEED"));
            // The right stick is held at 0.5, so the stick readout draws 0.50 once it is turned
            // on.
            StandIn.Pad[Control.FrontendRightAxisX] = 0.5f;
            Press(Keys.F5);
            Assert.False(StandIn.Last.HudHidden);
            Assert.True(Osd());
            Assert.False(Drawn("0.50"));

            Press(Keys.F5, Keys.Up, Keys.Up, Keys.Up, Keys.Enter);
            Press(Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.Down, Keys.Enter, Keys.F5);

            Assert.True(StandIn.Last.HudHidden);
            Assert.False(Osd());
            // CustomSprite.Draw drops any sprite whose file does not exist, so this relative path
            // must exist from the test's working directory.
            Assert.Equal(new[] { "scripts/Quadcopter/img/reticle.png" }, StandIn.Last.Sprites.Select(s => s.File));
            Assert.True(Drawn("0.50"));
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void GameplayInvincibleTogglesThePlayerAndPoliceWantedOffHoldsTheWantedLevelAtZero()
        {
            Press(Keys.F5);
            Game.Player.WantedLevel = 3;
            Run(1);
            Assert.True(Game.Player.Character.IsInvincible);
            Assert.Equal(3, Game.Player.WantedLevel);

            // Enter turns invincibility off; the next row turns police wanting off, which must
            // zero the wanted level of 3 that drone mode had kept.
            Press(Keys.F5, Keys.Up, Keys.Up, Keys.Enter, Keys.Enter);
            Assert.False(Game.Player.Character.IsInvincible);

            Press(Keys.Down, Keys.Enter);
            Assert.Equal(0, Game.Player.WantedLevel);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void ExitsEndDroneModeBackAtThePlayerOrWithThePlayerTeleportedToTheDrone()
        {
            Ped player = Game.Player.Character;
            Assert.False(player.IsInvincible);
            // Leaving from the menu must undo all of drone mode and restore the player at its
            // start, and the settings file must be saved on the way out.
            Press(Keys.F5, Keys.F5, Keys.Left, Keys.Up, Keys.Enter, Keys.Enter);

            Assert.Contains("<audioVolume>0.9</audioVolume>", File.ReadAllText(SettingsFile));
            Assert.False(player.IsInvincible);
            Assert.Equal(new Entity[] { player }, StandIn.Entities);
            Assert.Empty(StandIn.Blips);
            Assert.Null(World.RenderingCamera);
            Assert.True(player.IsVisible && player.IsCollisionEnabled && !player.IsPositionFrozen);
            Assert.Equal(StandIn.PlayerStart, player.Position);

            // The second exit sits one row lower; the collider's position is read before Enter
            // deletes it, and the player must land exactly there.
            Press(Keys.F5, Keys.F5, Keys.Up, Keys.Enter, Keys.Down);
            Vector3 drone = Collider.Position;
            Press(Keys.Enter);
            Assert.Equal(new Entity[] { player }, StandIn.Entities);
            Assert.Equal(drone, player.Position);
            Assert.NotEqual(StandIn.PlayerStart, drone);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void WithUseDirectInputAControllerAxisMovesTheStickItIsMappedTo()
        {
            // The simulated controller's axis 3 is set to 65535, but before DirectInput is
            // switched on nothing reads it, so no stick shows 1.00.
            Settings.showStickCam = true;
            SimulatedController.SetAxis(3, 65535);
            Press(Keys.F5);
            Assert.False(Drawn("1.00"));

            Press(Keys.F5, Keys.Down, Keys.Down, Keys.Down, Keys.Down, Keys.Enter, Keys.Enter, Keys.F5);
            SimulatedController.SetAxis(3, SimulatedController.AxisCentre);

            Assert.True(Settings.gamepadUseDirectInput);
            StandIn.TextStyle roll = StandIn.Last.Texts.Single(t => t.Caption == "1.00");
            // TextElement.Draw divides the pixel X by Screen.Width, so the roll text is expected
            // at (160 + 280 * 2) / 1280 = 0.5625.
            Assert.Equal((160 + 280 * 2) / 1280f, roll.X, 3);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void WhileTheGameIsPausedTheDroneStandsStillAndMovesAgainAfter()
        {
            Settings.pidEnable = false;
            Press(Keys.F5);
            // While paused, held roll, unstuck and camera-step inputs must all be ignored for ten
            // frames; the roll is still held after unpausing, so one frame must move the drone.
            StandIn.Paused = true;
            Vector3 position = Collider.Position;
            Quaternion rotation = Collider.Quaternion;

            StandIn.Pad[Control.FrontendRightAxisX] = 1;
            StandIn.Pad[Control.FrontendCancel] = 1;
            StandIn.Pad[Control.FrontendY] = 1;
            Run(10);
            Assert.Equal(position, Collider.Position);
            AssertRotation(rotation, Collider.Quaternion);
            Assert.Equal(CameraMode.FirstPerson, Settings.camMode);

            StandIn.Paused = false;
            Run(1);
            Assert.NotEqual(position, Collider.Position);
            Assert.Empty(StandIn.Errors);
        }

        [Fact]
        public void SimpleUIExampleSelectionPassesOverTheSubsectionHeader()
        {
            // Loads a second script assembly beside the mod; after F6, Down must skip the
            // subsection header to reach the colour row, and Up must skip it back to the number
            // row.
            StandIn.Load(typeof(SimpleUIExample.ExampleScript).Assembly);

            Press(Keys.F6, Keys.Down, Keys.Right);
            Assert.Equal("Colour: Green", StandIn.Notifications.Last());

            Press(Keys.Up, Keys.Right);
            Assert.Equal("Number: 6", StandIn.Notifications.Last());
            Assert.Empty(StandIn.Errors);
        }
    }
}
