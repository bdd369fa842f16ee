using System;
using System.Drawing;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;
using SimpleUI;

namespace Quadcopter
{
    /// <summary>
    /// The script the hook creates. F5 starts drone mode, and in drone mode opens or closes the
    /// menu. Each frame drives the gamepad, drone, pilot camera, menu and OSD until an exit of the
    /// menu ends drone mode.
    /// </summary>
    public class Main : Script
    {
        GamePad gamepad;
        Rates rates;
        Drone drone;
        Clone clone;
        GameMenu menu;
        OSD_Betaflight osd;
        CustomSprite reticle;
        bool isPaused;
        bool wasInvincible;

        public Main()
        {
            Tick += OnTick;
            KeyDown += OnKeyDown;
        }

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.F5)
                return;
            if (drone != null)
            {
                menu.OpenCloseLastMenu();
                return;
            }
            GameSettings.Get.LoadSettings();
            rates = new Rates();
            gamepad = new GamePad();
            drone = new Drone(rates);
            if (!drone.IsOK)
            {
                // Nothing of the drone was created, so there is nothing to update or delete.
                drone = null;
                Notification.Show("Quadcopter: the drone could not be created");
                return;
            }
            clone = new Clone(Game.Player.Character);
            menu = new GameMenu(gamepad, rates, drone, clone);
            osd = new OSD_Betaflight();
            reticle = new CustomSprite("scripts/Quadcopter/img/reticle.png", new SizeF(30f, 30f), new PointF(GTA.UI.Screen.Width / 2, GTA.UI.Screen.Height / 2), Color.White);
            isPaused = false;
            // Drone.ApplyCam renders only the drone's own cameras; the pilot's is made to render here.
            if (GameSettings.Get.camMode == GameSettings.CameraMode.PlayerDynamic)
                World.RenderingCamera = clone.cam;
            // The pilot clone stands in for the player's character while the drone flies.
            SetPlayerHidden(true);
            wasInvincible = Game.Player.Character.IsInvincible;
            Game.Player.Character.IsInvincible = GameSettings.Get.gameplayIsInvincible;
        }

        void SetPlayerHidden(bool hidden)
        {
            Ped player = Game.Player.Character;
            player.IsVisible = !hidden;
            player.IsPositionFrozen = hidden;
            player.IsCollisionEnabled = !hidden;
        }

        void OnTick(object sender, EventArgs e)
        {
            if (drone == null)
                return;
            GameSettings set = GameSettings.Get;
            gamepad.Update();

            if (Game.IsPaused)
            {
                if (!isPaused)
                    drone.Audio.Pause();
                isPaused = true;
                return;
            }
            if (isPaused)
            {
                drone.Audio.PlaySources();
                isPaused = false;
            }

            if (gamepad.ButtonCam)
            {
                set.camMode = set.camMode.Next();
                if (set.camMode == GameSettings.CameraMode.PlayerDynamic)
                    clone.RefreshCamMode();
                else
                    drone.ApplyCam();
                // Stored at once, so the menu's reload on entry keeps the mode on screen.
                set.SaveSettings();
            }

            drone.Update(gamepad);
            if (set.camMode == GameSettings.CameraMode.PlayerDynamic)
                clone.LookAt(drone.Position, drone.Audio);
            menu.Update();

            osd.IsVisible = set.showOSD;
            osd.Draw(drone);
            if (set.showReticle)
                reticle.Draw();
            if (set.showStickCam)
            {
                float[] sticks = { gamepad.StickLeft_X, gamepad.StickLeft_Y, gamepad.StickRight_X, gamepad.StickRight_Y };
                for (int i = 0; i < sticks.Length; i++)
                    Utils.DrawText(160 + 280 * i, 680, sticks[i].ToString("0.00"));
            }
            if (set.hideHUD)
                Function.Call(Hash.HIDE_HUD_AND_RADAR_THIS_FRAME);
            if (!set.gameplayCanBeWanted)
                Game.Player.WantedLevel = 0;

            if (menu.ExitModCode != GameMenu.ExitModCodeEnum.NoExit)
                ExitDroneMode();
        }

        void ExitDroneMode()
        {
            Vector3 lastPosition = drone.Position;
            drone.Delete();
            clone.Delete();
            SetPlayerHidden(false);
            Game.Player.Character.IsInvincible = wasInvincible;
            // The menu is left through Exit without being closed, so nothing else saves its last changes.
            GameSettings.Get.SaveSettings();
            if (menu.ExitModCode == GameMenu.ExitModCodeEnum.TeleportHere)
                Game.Player.Character.Position = lastPosition;
            drone = null;
        }
    }
}
