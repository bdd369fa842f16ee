/*
 * Builds and runs the in-game settings menu for drone mode: a main menu with an audio volume
 * entry, and eight submenus whose items mirror fields of the GameSettings singleton. Each submenu
 * registers select or left/right handlers. A handler passes the matching settings field by ref to
 * a SimpleUI helper, then pushes the change into the live Drone, Clone, curve plot or player
 * character. Entering the main menu calls LoadSettings and leaving it calls SaveSettings. The
 * owner must call Update every frame to run the menus and draw the overlays, and read ExitModCode
 * to learn whether an exit entry was chosen.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using SharpDX.DirectInput;
using GTA;
using GTA.UI;
using GTA.Native;
using SimpleUI;

namespace Quadcopter {
    /// <summary>
    /// Keeps a field for every menu and item so that each handler can find the item that raised an
    /// event by reference comparison, not by index or text.
    /// </summary>
    class GameMenu {
        private GamePad gamepad;
        private Rates rates;
        /// <summary>
        /// Receives ApplyCam, ApplyCollider, ApplyDragThrust, ApplyPID and ApplyVisual calls when a
        /// setting that affects the live drone changes. It must already be usable when this menu is
        /// built, because the camera builder calls ApplyCam from the constructor.
        /// </summary>
        private Drone drone;
        /// <summary>
        /// Axis overlay, visible only while the Gamepad submenu is open and drawn from Update.
        /// </summary>
        private GamepadAxis gamepadAxis;
        /// <summary>
        /// Rate curve overlay, visible only while the Control submenu is open; its data is
        /// refreshed after every left/right change in that submenu.
        /// </summary>
        private CurvePlot curvePlot;
        /// <summary>
        /// Used only for the Player Dynamic camera mode, where the clone, not the drone, is asked
        /// to refresh its camera.
        /// </summary>
        private Clone clone;

        /// <summary>
        /// Holds the main menu and its submenus, processes them each frame, and raises the enter
        /// and quit events that load and save settings.
        /// </summary>
        private MenuPool menuPool;

        /// <summary>
        /// Root menu: it holds the volume item, and each submenu is linked under it.
        /// </summary>
        private UIMenu mainMenu;
        private UIMenu cameraSubMenu;
        private UIMenu controlSubMenu;
        private UIMenu droneSubMenu;
        private UIMenu gamepadSubMenu;
        private UIMenu physxSubMenu;
        private UIMenu visualSubMenu;
        private UIMenu gameplaySubMenu;
        private UIMenu exitSubMenu;

        private UIMenuNumberValueItem itemTestFloatX;
        private UIMenuNumberValueItem itemTestFloatY;
        private UIMenuNumberValueItem itemTestFloatZ;
        /// <summary>
        /// The only item placed directly on the main menu; its value is changed by the lambda
        /// registered at the end of the constructor.
        /// </summary>
        private UIMenuItem itemVolume;

        /// <summary>
        /// Its SelectedIndex is cast straight to and from GameSettings.CameraMode, so the order of
        /// its list entries must match that enum's integer values.
        /// </summary>
        private UIMenuListItem itemCameraMode;
        private UIMenuNumberValueItem itemCameraDrone1FOV;
        private UIMenuNumberValueItem itemCameraDrone1Tilt;
        private UIMenuNumberValueItem itemCameraDrone3FOV;
        private UIMenuNumberValueItem itemCameraDrone3Tilt;
        private UIMenuNumberValueItem itemCameraDrone3YPos;
        private UIMenuNumberValueItem itemCameraDrone3ZPos;
        private UIMenuNumberValueItem itemCameraFollowCloseFOV;
        private UIMenuNumberValueItem itemCameraFollowFarFOV;
        private UIMenuNumberValueItem itemCameraFollowDistance;

        private UIMenuNumberValueItem itemControlCenterSensitivityPitch;
        private UIMenuNumberValueItem itemControlCenterSensitivityRoll;
        private UIMenuNumberValueItem itemControlCenterSensitivityYaw;
        private UIMenuNumberValueItem itemControlMaxRatePitch;
        private UIMenuNumberValueItem itemControlMaxRateRoll;
        private UIMenuNumberValueItem itemControlMaxRateYaw;
        private UIMenuNumberValueItem itemControlExpoPitch;
        private UIMenuNumberValueItem itemControlExpoRoll;
        private UIMenuNumberValueItem itemControlExpoYaw;

        private UIMenuNumberValueItem itemDroneMass;
        private UIMenuNumberValueItem itemDroneMaxRelLoad;
        private UIMenuNumberValueItem itemDroneMaxVel;
        /// <summary>
        /// The bool items in each submenu change on select, while the number items change on
        /// left/right.
        /// </summary>
        private UIMenuItem itemDrone3DFlying;
        private UIMenuItem itemDroneNoThrustStickDown;
        private UIMenuItem itemDroneAcroMode;
        private UIMenuItem itemDroneArming;

        private UIMenuItem itemGamepadUseDirectInput;
        private UIMenuNumberValueItem itemGamepadRollAxis;
        private UIMenuNumberValueItem itemGamepadPitchAxis;
        private UIMenuNumberValueItem itemGamepadYawAxis;
        private UIMenuNumberValueItem itemGamepadThrottleAxis;
        private UIMenuItem itemGamepadInvertedRollAxis;
        private UIMenuItem itemGamepadInvertedPitchAxis;
        private UIMenuItem itemGamepadInvertedYawAxis;
        private UIMenuItem itemGamepadInvertedThrottleAxis;
        private UIMenuNumberValueItem itemGamepadRollDeadband;
        private UIMenuNumberValueItem itemGamepadRollCenter;
        private UIMenuNumberValueItem itemGamepadRollSensitivity;
        private UIMenuNumberValueItem itemGamepadPitchDeadband;
        private UIMenuNumberValueItem itemGamepadPitchCenter;
        private UIMenuNumberValueItem itemGamepadPitchSensitivity;
        private UIMenuNumberValueItem itemGamepadYawDeadband;
        private UIMenuNumberValueItem itemGamepadYawCenter;
        private UIMenuNumberValueItem itemGamepadYawSensitivity;
        private UIMenuNumberValueItem itemGamepadThrottleCenter;
        private UIMenuNumberValueItem itemGamepadThrottleSensitivity;
        private UIMenuNumberValueItem itemGamepadFireButton;
        private UIMenuNumberValueItem itemGamepadUnstuckButton;
        private UIMenuNumberValueItem itemGamepadFlipButton;
        private UIMenuNumberValueItem itemGamepadCamButton;
        private UIMenuNumberValueItem itemGamepadArmButton;

        private UIMenuNumberValueItem itemPhysxGravity;
        private UIMenuItem itemPhysxCollision;
        private UIMenuItem itemPhysxUsePID;
        private UIMenuNumberValueItem itemPhysxP;
        private UIMenuNumberValueItem itemPhysxI;
        private UIMenuNumberValueItem itemPhysxD;

        private UIMenuItem itemVisualHideHUD;
        private UIMenuItem itemVisualShowReticle;
        private UIMenuItem itemVisualShowStick;
        private UIMenuItem itemVisualShowTrails;
        private UIMenuItem itemVisualShowCollisionBox;
        private UIMenuItem itemVisualShowDroneModel;
        private UIMenuItem itemVisualShowProps;
        private UIMenuItem itemVisualShowOSD;

        private UIMenuItem itemGameplayInvincible;
        private UIMenuItem itemGameplayCanBeWanted;

        private UIMenuItem itemExitBackToPlayer;
        private UIMenuItem itemExitTeleport;
        /// <summary>
        /// Set by the Exit submenu and read through ExitModCode. It starts as NoExit, and nothing
        /// in this class sets it back after construction.
        /// </summary>
        private ExitModCodeEnum exitModCode;

        // --- Getter ---
        public ExitModCodeEnum ExitModCode { get { return exitModCode; } }

        /// <summary>
        /// True while the main menu or any of its submenus is open, as reported by the pool.
        /// </summary>
        public bool IsVisible { get { return menuPool.IsAnyMenuOpen(); } }

        // --- Constructor ---
        public GameMenu(GamePad gamepad, Rates rates, Drone drone, Clone clone) {
            this.gamepad = gamepad;
            this.rates = rates;
            this.drone = drone;
            this.clone = clone;
            exitModCode = ExitModCodeEnum.NoExit;

            // Both overlays are built from the constructor's gamepad and rates and stay hidden
            // until their submenu opens.
            gamepadAxis = new GamepadAxis(gamepad);
            curvePlot = new CurvePlot(gamepad, rates);
            // Filled once here so the plot already has data the first time the Control submenu
            // opens, before any change triggers another refresh.
            curvePlot.RefreshData();

            // Main Menu
            mainMenu = new UIMenu("Quadcopter-Redux");
            // Color.FromArgb takes alpha first, so the 240 and 160 alphas give a nearly opaque
            // title background and semi-transparent item boxes.
            mainMenu.TitleColor = Color.FromArgb(255, 150, 150, 220);
            mainMenu.TitleBackgroundColor = Color.FromArgb(240, 0, 0, 0);
            mainMenu.TitleUnderlineColor = Color.FromArgb(255, 237, 90, 90);
            mainMenu.DefaultBoxColor = Color.FromArgb(160, 0, 0, 0);
            mainMenu.DefaultTextColor = Color.FromArgb(230, 255, 255, 255);
            mainMenu.HighlightedBoxColor = Color.FromArgb(130, 237, 90, 90);
            mainMenu.HighlightedItemTextColor = Color.FromArgb(255, 255, 255, 255);
            mainMenu.DescriptionBoxColor = Color.FromArgb(255, 0, 0, 0);
            mainMenu.DescriptionTextColor = Color.FromArgb(255, 255, 255, 255);
            mainMenu.SubsectionDefaultBoxColor = Color.FromArgb(160, 0, 0, 0);
            mainMenu.SubsectionDefaultTextColor = Color.FromArgb(180, 255, 255, 255);

            menuPool = new MenuPool();
            // ~r~ is a GTA text color token for red, so the arrow marking submenu entries is drawn
            // red.
            menuPool.SubmenuItemIndication = "  ~r~->";
            // Entering the main menu calls LoadSettings and quitting it calls SaveSettings, so
            // edits made in any submenu go through the same singleton between these two points.
            menuPool.OnMainMenuEnter += new MenuPool.MainMenuEnterEvent(OnMenuEnter);
            menuPool.OnMainMenuQuit += new MenuPool.MainMenuQuitEvent(OnMenuExit);

            // Submenus start empty; the CreateItemsMenu* methods fill them after they are linked
            // under the main menu.
            cameraSubMenu = new UIMenu("Camera");
            controlSubMenu = new UIMenu("Control");
            droneSubMenu = new UIMenu("Drone");
            gamepadSubMenu = new UIMenu("Gamepad");
            physxSubMenu = new UIMenu("Physx");
            visualSubMenu = new UIMenu("Visual");
            gameplaySubMenu = new UIMenu("Gameplay");
            exitSubMenu = new UIMenu("Exit");

            // Shows the current audioVolume when built; later changes come only from the
            // left/right lambda below.
            itemVolume = new UIMenuNumberValueItem("Audio", GameSettings.Get.audioVolume, "Volume");
            mainMenu.AddMenuItem(itemVolume);

            // The main menu is registered first, and then each submenu is linked to it with its
            // entry title in the order listed.
            menuPool.AddMenu(mainMenu);
            menuPool.AddSubMenu(cameraSubMenu, mainMenu, "Camera", true);
            menuPool.AddSubMenu(controlSubMenu, mainMenu, "Control", true);
            menuPool.AddSubMenu(droneSubMenu, mainMenu, "Drone", true);
            menuPool.AddSubMenu(gamepadSubMenu, mainMenu, "Gamepad", true);
            menuPool.AddSubMenu(physxSubMenu, mainMenu, "Physx", true);
            menuPool.AddSubMenu(visualSubMenu, mainMenu, "Visual", true);
            menuPool.AddSubMenu(gameplaySubMenu, mainMenu, "Gameplay", true);
            menuPool.AddSubMenu(exitSubMenu, mainMenu, "Exit", true);

            // Each builder fills one submenu and wires its handlers. The camera builder also
            // applies the stored camera mode at once, so drone and clone must be ready here.
            CreateItemsMenuCamera();
            CreateItemsMenuControl();
            CreateItemsMenuDrone();
            CreateItemsMenuGamepad();
            CreateItemsMenuPhysx();
            CreateItemsMenuVisual();
            CreateItemsMenuGameplay();
            CreateItemsMenuExit();
            // Left/right on the volume item writes GameSettings.Get.audioVolume in place through
            // ref, using 0.1 steps and the pair 0 and 1. Left/right on other main-menu items does
            // nothing here.
            mainMenu.OnItemLeftRight += new ItemLeftRightEvent( (sender, item, index, direction) => {
                if (item == itemVolume) {
                    sender.ControlFloatValue(ref GameSettings.Get.audioVolume, item, direction, 0.1f, 0.1f, 2, true, 0, 1);
                }
            });
            // Saving here as well as in OnMenuExit means a save runs from both this menu's own
            // exit event and the pool's quit event.
            mainMenu.OnMenuExit += new MenuExitEvent(OnMainMenuExit);
          }

        /// <summary>
        /// Builds the Camera submenu from current settings: one list item picks the mode, and the
        /// other items tune each mode. It then enables only the items that belong to the stored
        /// mode and hooks up the left/right handler.
        /// </summary>
        private void CreateItemsMenuCamera() {
            // Construction process
            GameSettings set = GameSettings.Get;
            // Four entries in the same order as the CameraMode values they are cast to; index 0 is
            // first person and index 3 is Player Dynamic.
            List<object> itemCameraModeList = new List<object> { "Drone 1st Person", "Drone 3rd Person", "Drone Follow", "Player Dynamic" };
            itemCameraMode = new UIMenuListItem("Camera mode", "Choose your camera mode and adjust its specific settings. It can be changed with the assigned button GTA V.", itemCameraModeList);
            // Set before the item is added so it starts on the stored mode; it is set again with
            // Value once the item is in the submenu.
            itemCameraMode.SelectedIndex = (int)set.camMode;

            // The 1st person, 3rd person and follow groups each read their own settings fields, so
            // each mode keeps its own FOV and tilt.
            itemCameraDrone1FOV = new UIMenuNumberValueItem("Field of View", set.camDrone1FOV, "Camera Field of View");
            itemCameraDrone1Tilt = new UIMenuNumberValueItem("Camera Tilt", set.camDrone1Tilt, "To compensate the attack angle and better match the actual flight direction. For racing around 30.");

            itemCameraDrone3FOV = new UIMenuNumberValueItem("Field of View", set.camDrone3FOV, "Camera Field of View");
            itemCameraDrone3Tilt = new UIMenuNumberValueItem("Camera Tilt", set.camDrone3Tilt, "To compensate the attack angle and better match the actual flight direction. For racing around 30.");
            itemCameraDrone3YPos = new UIMenuNumberValueItem("Camera Y Position", set.camDrone3YPos);
            itemCameraDrone3ZPos = new UIMenuNumberValueItem("Camera Z Position", set.camDrone3ZPos);

            itemCameraFollowCloseFOV = new UIMenuNumberValueItem("Field of View [Close]", set.camClone1CloseFOV, "The FOV is dynamic. Sets the the FOV at a reference distance of 2 meters.");
            itemCameraFollowFarFOV = new UIMenuNumberValueItem("Field of View [Far]", set.camClone1FarFOV, "The FOV is dynamic. Sets the the FOV at an infinite distance.");
            itemCameraFollowDistance = new UIMenuNumberValueItem("Distance", set.camFollowDistance, "The following distance of the camera.");

            cameraSubMenu.AddMenuItem(itemCameraMode);
            cameraSubMenu.AddMenuItem(itemCameraDrone1FOV);
            cameraSubMenu.AddMenuItem(itemCameraDrone1Tilt);
            cameraSubMenu.AddMenuItem(itemCameraDrone3FOV);
            cameraSubMenu.AddMenuItem(itemCameraDrone3Tilt);
            cameraSubMenu.AddMenuItem(itemCameraDrone3YPos);
            cameraSubMenu.AddMenuItem(itemCameraDrone3ZPos);
            cameraSubMenu.AddMenuItem(itemCameraFollowCloseFOV);
            cameraSubMenu.AddMenuItem(itemCameraFollowFarFOV);
            cameraSubMenu.AddMenuItem(itemCameraFollowDistance);

            // Finalize
            itemCameraMode.SelectedIndex = (int)set.camMode;
            itemCameraMode.Value = itemCameraModeList[(int)set.camMode];

            // Runs the enable pass now, which also calls drone.ApplyCam or clone.RefreshCamMode
            // during construction.
            CameraMenu_UpdateActivatedItems();
            cameraSubMenu.OnItemLeftRight += new ItemLeftRightEvent(CameraMenu_OnItemLeftRight);
        }

        /// <summary>
        /// Reads the mode from the list item into GameSettings and disables every camera item. It
        /// then re-enables the mode selector plus only the items for that mode before applying the
        /// camera. For example, index 2 becomes CameraMode.Follow and leaves the mode item and the
        /// three follow items enabled. Player Dynamic re-enables no tuning item and refreshes the
        /// clone instead of the drone.
        /// </summary>
        private void CameraMenu_UpdateActivatedItems() {
            GameSettings set = GameSettings.Get;

            // Here the list item is the source and camMode is overwritten from it, not the other
            // way round.
            set.camMode = (GameSettings.CameraMode)itemCameraMode.SelectedIndex;
            // Disabling everything first and then re-enabling avoids tracking which items the
            // previous mode had turned on.
            cameraSubMenu.DisableAllItems();
            cameraSubMenu.ReenableItem(itemCameraMode);
            if (set.camMode == GameSettings.CameraMode.FirstPerson) {
                // 1st person
                cameraSubMenu.ReenableItem(itemCameraDrone1FOV);
                cameraSubMenu.ReenableItem(itemCameraDrone1Tilt);
                // The three drone camera modes each re-apply the drone camera once their items are
                // enabled.
                drone.ApplyCam();
            } else if (set.camMode == GameSettings.CameraMode.ThirdPerson) {
                // 3rd person
                cameraSubMenu.ReenableItem(itemCameraDrone3FOV);
                cameraSubMenu.ReenableItem(itemCameraDrone3Tilt);
                cameraSubMenu.ReenableItem(itemCameraDrone3YPos);
                cameraSubMenu.ReenableItem(itemCameraDrone3ZPos);
                drone.ApplyCam();
            } else if (set.camMode == GameSettings.CameraMode.Follow) {
                // Follow
                cameraSubMenu.ReenableItem(itemCameraFollowCloseFOV);
                cameraSubMenu.ReenableItem(itemCameraFollowFarFOV);
                cameraSubMenu.ReenableItem(itemCameraFollowDistance);
                drone.ApplyCam();
            } else if (set.camMode == GameSettings.CameraMode.PlayerDynamic) {
                // Player Dynamic
                clone.RefreshCamMode();
            }

            // Puts the cursor back on the mode item, which is always re-enabled, so the selection
            // never rests on an item this pass just disabled.
            cameraSubMenu.SelectedIndex = 0;
        }

        /// <summary>
        /// Handles left/right in the Camera submenu. The mode item reruns the enable pass, and each
        /// number item writes its own GameSettings field through ref. After any of these, the drone
        /// camera is applied again.
        /// </summary>
        private void CameraMenu_OnItemLeftRight(UIMenu sender, UIMenuItem item, int index, UIMenu.Direction direction) {
            GameSettings set = GameSettings.Get;
            if (item == itemCameraMode) {
                // Re-derives camMode and the enabled set of items from the list item's current
                // index.
                CameraMenu_UpdateActivatedItems();
            }
            else if (item == itemCameraDrone1FOV) {
                // Passing the field by ref lets the helper write the new value straight into the
                // shared settings singleton, so nothing needs to be copied back.
                sender.ControlIntValue(ref set.camDrone1FOV, item, direction, 1, 5, true, 60, 120);
            }
            else if (item == itemCameraDrone1Tilt) {
                sender.ControlIntValue(ref set.camDrone1Tilt, item, direction, 1, 10, true, -90, 90);
            }
            else if (item == itemCameraDrone3FOV) {
                sender.ControlIntValue(ref set.camDrone3FOV, item, direction, 1, 5, true, 60, 120);
            }
            else if (item == itemCameraDrone3Tilt) {
                sender.ControlIntValue(ref set.camDrone3Tilt, item, direction, 1, 10, true, -90, 90);
            }
            else if (item == itemCameraDrone3YPos) {
                // The Y and Z position items use float steps of 0.05 and 0.1 with two-decimal
                // arguments; their lower ends are -5 and -2, and both upper ends are 0.05.
                sender.ControlFloatValue(ref set.camDrone3YPos, item, direction, 0.05f, 0.1f, 2, true, -5, 0.05f);
            }
            else if (item == itemCameraDrone3ZPos) {
                sender.ControlFloatValue(ref set.camDrone3ZPos, item, direction, 0.05f, 0.1f, 2, true, -2, 0.05f);
            }
            else if (item == itemCameraFollowCloseFOV) {
                sender.ControlIntValue(ref set.camClone1CloseFOV, item, direction, 1, 10, true, 45, 120);
            }
            else if (item == itemCameraFollowFarFOV) {
                // The far FOV gets the pair 0 and 45 while the close FOV gets 45 and 120, so the
                // two ranges meet at 45.
                sender.ControlIntValue(ref set.camClone1FarFOV, item, direction, 1, 10, true,  0, 45);
            }
            else if (item == itemCameraFollowDistance) {
                sender.ControlFloatValue(ref set.camFollowDistance, item, direction, 0.1f, 1f, 2, true, 0, 10);
            }

            // Runs for every item, including the mode item after its own enable pass; in Player
            // Dynamic mode this still calls the drone's ApplyCam after the clone refresh.
            drone.ApplyCam();
        }

        /// <summary>
        /// Builds the Control submenu with nine items, one each for center sensitivity, max rate
        /// and expo on pitch, roll and yaw. It ties the curve plot's visibility to this submenu
        /// being open.
        /// </summary>
        private void CreateItemsMenuControl() {
            // Construction process
            GameSettings set = GameSettings.Get;
            itemControlCenterSensitivityPitch = new UIMenuNumberValueItem("Center Sensitivity Pitch", set.contActualCenterSensP, "The Pitch axis");
            itemControlCenterSensitivityRoll = new UIMenuNumberValueItem("Center Sensitivity Roll", set.contActualCenterSensR, "The Roll axis");
            itemControlCenterSensitivityYaw = new UIMenuNumberValueItem("Center Sensitivity Yaw", set.contActualCenterSensY, "The Yaw axis");
            itemControlMaxRatePitch = new UIMenuNumberValueItem("Max Rate Pitch", set.contActualMaxRateP, "The Pitch axis");
            itemControlMaxRateRoll = new UIMenuNumberValueItem("Max Rate Roll", set.contActualMaxRateR, "The Roll axis");
            itemControlMaxRateYaw = new UIMenuNumberValueItem("Max Rate Yaw", set.contActualMaxRateY, "The Yaw axis");
            itemControlExpoPitch = new UIMenuNumberValueItem("Expo Pitch", set.contActualExpoP, "The Pitch axis");
            itemControlExpoRoll = new UIMenuNumberValueItem("Expo Roll", set.contActualExpoR, "The Roll axis");
            itemControlExpoYaw = new UIMenuNumberValueItem("Expo Yaw", set.contActualExpoY, "The Yaw axis");

            controlSubMenu.AddMenuItem(itemControlCenterSensitivityPitch);
            controlSubMenu.AddMenuItem(itemControlCenterSensitivityRoll);
            controlSubMenu.AddMenuItem(itemControlCenterSensitivityYaw);
            controlSubMenu.AddMenuItem(itemControlMaxRatePitch);
            controlSubMenu.AddMenuItem(itemControlMaxRateRoll);
            controlSubMenu.AddMenuItem(itemControlMaxRateYaw);
            controlSubMenu.AddMenuItem(itemControlExpoPitch);
            controlSubMenu.AddMenuItem(itemControlExpoRoll);
            controlSubMenu.AddMenuItem(itemControlExpoYaw);

            controlSubMenu.OnItemLeftRight += new ItemLeftRightEvent(ControlMenu_OnItemLeftRight);
            // The plot becomes visible when this submenu opens and hidden when it exits; Update
            // draws it each frame only while IsVisible is true.
            controlSubMenu.OnMenuOpen += new MenuOpenEvent((sender) => { curvePlot.IsVisible = true; });
            controlSubMenu.OnMenuExit += new MenuExitEvent((sender) => { curvePlot.IsVisible = false; });
        }

        /// <summary>
        /// Writes the chosen axis setting through ref and then refreshes the plot data, so the
        /// curve shows the new value on the next Update.
        /// </summary>
        private void ControlMenu_OnItemLeftRight(UIMenu sender, UIMenuItem item, int index, UIMenu.Direction direction) {
            GameSettings set = GameSettings.Get;

            if (item == itemControlCenterSensitivityPitch) {
                // Center sensitivity and max rate both use steps of 10 and 100 with an upper end
                // of 2000; center sensitivity gets 10 as its low end where max rate gets 0.
                sender.ControlFloatValue(ref set.contActualCenterSensP, item, direction, 10.0f, 100f, 2, true, 10f, 2000);
            }
            else if (item == itemControlCenterSensitivityRoll) {
                sender.ControlFloatValue(ref set.contActualCenterSensR, item, direction, 10.0f, 100f, 2, true, 10f, 2000);
            }
            else if (item == itemControlCenterSensitivityYaw) {
                sender.ControlFloatValue(ref set.contActualCenterSensY, item, direction, 10.0f, 100f, 2, true, 10f, 2000);
            }
            else if (item == itemControlMaxRatePitch) {
                sender.ControlFloatValue(ref set.contActualMaxRateP, item, direction, 10.0f, 100f, 2, true, 0f, 2000);
            }
            else if (item == itemControlMaxRateRoll) {
                sender.ControlFloatValue(ref set.contActualMaxRateR, item, direction, 10.0f, 100f, 2, true, 0f, 2000);
            }
            else if (item == itemControlMaxRateYaw) {
                sender.ControlFloatValue(ref set.contActualMaxRateY, item, direction, 10.0f, 100f, 2, true, 0f, 2000);
            }
            else if (item == itemControlExpoPitch) {
                // Expo uses the finer steps 0.01 and 0.1 and the pair 0 and 1.
                sender.ControlFloatValue(ref set.contActualExpoP, item, direction, 0.01f, 0.1f, 2, true, 0, 1f);
            }
            else if (item == itemControlExpoRoll) {
                sender.ControlFloatValue(ref set.contActualExpoR, item, direction, 0.01f, 0.1f, 2, true, 0, 1f);
            }
            else if (item == itemControlExpoYaw) {
                sender.ControlFloatValue(ref set.contActualExpoY, item, direction, 0.01f, 0.1f, 2, true, 0, 1f);
            }

            // Runs after every left/right in this submenu, whichever item raised it.
            curvePlot.RefreshData();
        }

        /// <summary>
        /// Builds the Drone submenu from current settings and wires a select handler for bool items
        /// and a left/right handler for number items.
        /// </summary>
        private void CreateItemsMenuDrone() {
            GameSettings set = GameSettings.Get;
            itemDroneMass = new UIMenuNumberValueItem("Mass", set.droneMass, "Drone mass");
            itemDroneMaxRelLoad = new UIMenuNumberValueItem("Motors power", set.droneMaxRelLoad, "The power of motors");
            itemDroneMaxVel = new UIMenuNumberValueItem("Max Velocity", set.droneMaxVel, "Maximum horizontal velocity the drone can achieve. Implicitly determines the drag coefficient.");
            itemDrone3DFlying = new UIMenuItem("3D Flying", set.drone3DFly, "Enables downward/reverse thrust.");
            itemDroneNoThrustStickDown = new UIMenuItem("No Thrust Stick Down", set.droneNoThrustDown, "No thrust stick position is stick down.");
            itemDroneAcroMode = new UIMenuItem("Acro Mode", set.droneAcroMode, "Enables direct control mode especially for racing.");
            itemDroneArming = new UIMenuItem("Arming", set.droneArming, "Enables arming feature. If enabled drone engines can be armed or disarmed during flight, else drone is always armed. Drone must be armed to takeoff. Important : you need to bind an arm button of your controller, see gamepad settings.");

            droneSubMenu.AddMenuItem(itemDroneMass);
            droneSubMenu.AddMenuItem(itemDroneMaxRelLoad);
            droneSubMenu.AddMenuItem(itemDroneNoThrustStickDown);
            droneSubMenu.AddMenuItem(itemDroneArming);
            droneSubMenu.OnItemSelect += new ItemSelectEvent(DroneMenu_OnItemSelect);
            droneSubMenu.OnItemLeftRight += new ItemLeftRightEvent(DroneMenu_OnItemLeftRight);
        }

        /// <summary>
        /// Flips the matching bool in GameSettings through ControlBoolValue; none of these toggles
        /// calls into the drone here.
        /// </summary>
        private void DroneMenu_OnItemSelect(UIMenu sender, UIMenuItem item, int index) {
            GameSettings set = GameSettings.Get;
            if (item == itemDrone3DFlying) {
                sender.ControlBoolValue(ref set.drone3DFly, item);
            }
            else if (item == itemDroneNoThrustStickDown) {
                sender.ControlBoolValue(ref set.droneNoThrustDown, item);
            }
            else if (item == itemDroneAcroMode) {
                sender.ControlBoolValue(ref set.droneAcroMode, item);
            }
            else if (item == itemDroneArming) {
                sender.ControlBoolValue(ref set.droneArming, item);
            }
        }

        /// <summary>
        /// Writes mass, motor power or max velocity through ref. It then re-applies the part of the
        /// drone each one affects.
        /// </summary>
        private void DroneMenu_OnItemLeftRight(UIMenu sender, UIMenuItem item, int index, UIMenu.Direction direction) {
            GameSettings set = GameSettings.Get;
            if (item == itemDroneMass) {
                sender.ControlFloatValue(ref set.droneMass, item, direction, 0.1f, 0.5f, 2, true, 0.1f, 10);
            }
            else if (item == itemDroneMaxRelLoad) {
                sender.ControlFloatValue(ref set.droneMaxRelLoad, item, direction, 0.1f, 0.5f, 2, true, 0, 5);
            }
            else if (item == itemDroneMaxVel) {
                sender.ControlFloatValue(ref set.droneMaxVel, item, direction, 1, 10f, 2, true, 10, 200);
            }

            // Side effects run after the value is written. A mass change rebuilds the collider,
            // and a power or velocity change recomputes drag and thrust.
            if (item == itemDroneMass) {
                drone.ApplyCollider();
            }
            if (item == itemDroneMaxRelLoad || item == itemDroneMaxVel) {
                drone.ApplyDragThrust();
            }
        }

        /// <summary>
        /// Builds the Gamepad submenu: the DirectInput toggle, axis assignment and inversion,
        /// per-axis deadband, center and sensitivity, and the button bindings. It ties the axis
        /// overlay's visibility to this submenu being open.
        /// </summary>
        private void CreateItemsMenuGamepad() {
            // Construction process
            GameSettings set = GameSettings.Get;
            itemGamepadUseDirectInput = new UIMenuItem("Use DirectInput", set.gamepadUseDirectInput, "Use DirectInput");
            itemGamepadRollAxis = new UIMenuNumberValueItem("Roll Axis", set.gamepadRollAxis, "The Roll axis");
            itemGamepadPitchAxis = new UIMenuNumberValueItem("Pitch Axis", set.gamepadPitchAxis, "This Pitch axis");
            itemGamepadYawAxis = new UIMenuNumberValueItem("Yaw Axis", set.gamepadYawAxis, "The Yaw axis");
            itemGamepadThrottleAxis = new UIMenuNumberValueItem("Thottle Axis", set.gamepadThrottleAxis, "The Throttle axis");
            itemGamepadInvertedRollAxis = new UIMenuItem("Inverted Roll Axis", set.gamepadInvRoll, "Inverse the Roll axis");
            itemGamepadInvertedPitchAxis = new UIMenuItem("Inverted Pitch Axis", set.gamepadInvPitch, "Inverse the Pitch axis");
            itemGamepadInvertedYawAxis = new UIMenuItem("Inverted Yaw Axis", set.gamepadInvYaw, "Inverse the Yaw axis");
            itemGamepadInvertedThrottleAxis = new UIMenuItem("Inverted Thottle Axis", set.gamepadInvThrottle, "Inverse the Throttle axis");
            itemGamepadRollDeadband = new UIMenuNumberValueItem("Roll Deadband", set.gamepadRollDeadband, "");
            itemGamepadRollCenter = new UIMenuNumberValueItem("Roll Center", set.gamepadRollCenter, "");
            itemGamepadRollSensitivity = new UIMenuNumberValueItem("Roll Sensitivity", set.gamepadRollSensitivity, "");
            itemGamepadPitchDeadband = new UIMenuNumberValueItem("Pitch Deadband", set.gamepadPitchDeadband, "");
            itemGamepadPitchCenter = new UIMenuNumberValueItem("Pitch Center", set.gamepadPitchCenter, "");
            itemGamepadPitchSensitivity = new UIMenuNumberValueItem("Pitch Sensitivity", set.gamepadPitchSensitivity, "");
            itemGamepadYawDeadband = new UIMenuNumberValueItem("Yaw Deadband", set.gamepadYawDeadband, "");
            itemGamepadYawCenter = new UIMenuNumberValueItem("Yaw Center", set.gamepadYawCenter, "");
            itemGamepadYawSensitivity = new UIMenuNumberValueItem("Yaw Sensitivity", set.gamepadYawSensitivity, "");
            itemGamepadThrottleCenter = new UIMenuNumberValueItem("Throttle Center", set.gamepadThrottleCenter, "");
            itemGamepadThrottleSensitivity = new UIMenuNumberValueItem("Throttle Sensitivity", set.gamepadThrottleSensitivity, "");
            itemGamepadFireButton = new UIMenuNumberValueItem("Fire Button", set.gamepadFireButton, "");
            itemGamepadUnstuckButton = new UIMenuNumberValueItem("Unstuck Button", set.gamepadUnstuckButton, "");
            itemGamepadFlipButton = new UIMenuNumberValueItem("Flip Button", set.gamepadFlipButton, "");
            itemGamepadCamButton = new UIMenuNumberValueItem("Camera Button", set.gamepadCamButton, "");
            itemGamepadArmButton = new UIMenuNumberValueItem("Arm Button", set.gamepadArmButton, "");

            gamepadSubMenu.AddMenuItem(itemGamepadUseDirectInput);
            gamepadSubMenu.AddMenuItem(itemGamepadRollAxis);
            gamepadSubMenu.AddMenuItem(itemGamepadPitchAxis);
            gamepadSubMenu.AddMenuItem(itemGamepadYawAxis);
            gamepadSubMenu.AddMenuItem(itemGamepadThrottleAxis);
            gamepadSubMenu.AddMenuItem(itemGamepadInvertedRollAxis);
            gamepadSubMenu.AddMenuItem(itemGamepadInvertedPitchAxis);
            gamepadSubMenu.AddMenuItem(itemGamepadInvertedYawAxis);
            gamepadSubMenu.AddMenuItem(itemGamepadInvertedThrottleAxis);
            gamepadSubMenu.AddMenuItem(itemGamepadRollDeadband);
            gamepadSubMenu.AddMenuItem(itemGamepadRollCenter);
            gamepadSubMenu.AddMenuItem(itemGamepadRollSensitivity);
            gamepadSubMenu.AddMenuItem(itemGamepadPitchDeadband);
            gamepadSubMenu.AddMenuItem(itemGamepadPitchCenter);
            gamepadSubMenu.AddMenuItem(itemGamepadPitchSensitivity);
            gamepadSubMenu.AddMenuItem(itemGamepadYawDeadband);
            gamepadSubMenu.AddMenuItem(itemGamepadYawCenter);
            gamepadSubMenu.AddMenuItem(itemGamepadYawSensitivity);
            gamepadSubMenu.AddMenuItem(itemGamepadThrottleCenter);
            gamepadSubMenu.AddMenuItem(itemGamepadThrottleSensitivity);
            gamepadSubMenu.AddMenuItem(itemGamepadFireButton);
            gamepadSubMenu.AddMenuItem(itemGamepadUnstuckButton);
            gamepadSubMenu.AddMenuItem(itemGamepadFlipButton);
            gamepadSubMenu.AddMenuItem(itemGamepadCamButton);
            gamepadSubMenu.AddMenuItem(itemGamepadArmButton);

            // Number items change on left/right and bool items on select; the overlay is shown
            // only while this submenu is open.
            gamepadSubMenu.OnItemLeftRight += new ItemLeftRightEvent(GamepadMenu_OnItemLeftRight);
            gamepadSubMenu.OnItemSelect += new ItemSelectEvent(GamepadMenu_OnItemSelect);
            gamepadSubMenu.OnMenuOpen += new MenuOpenEvent((sender) => { gamepadAxis.IsVisible = true; });
            gamepadSubMenu.OnMenuExit += new MenuExitEvent((sender) => { gamepadAxis.IsVisible = false; });
        }

        /// <summary>
        /// Toggles DirectInput use or one of the four axis inversions. Only GameSettings is
        /// changed, with no call into the gamepad here.
        /// </summary>
        private void GamepadMenu_OnItemSelect(UIMenu sender, UIMenuItem selectedItem, int index) {
            GameSettings set = GameSettings.Get;

            if (selectedItem == itemGamepadUseDirectInput) {
                sender.ControlBoolValue(ref set.gamepadUseDirectInput, selectedItem);
            }
            else if (selectedItem == itemGamepadInvertedRollAxis) {
                sender.ControlBoolValue(ref set.gamepadInvRoll, selectedItem);
            }
            else if (selectedItem == itemGamepadInvertedPitchAxis) {
                sender.ControlBoolValue(ref set.gamepadInvPitch, selectedItem);
            }
            else if (selectedItem == itemGamepadInvertedYawAxis) {
                sender.ControlBoolValue(ref set.gamepadInvYaw, selectedItem);
            }
            else if (selectedItem == itemGamepadInvertedThrottleAxis) {
                sender.ControlBoolValue(ref set.gamepadInvThrottle, selectedItem);
            }
        }

        /// <summary>
        /// Writes the chosen axis, tuning or button setting through ref. Axis numbers are stepped
        /// by 1 between 1 and 8, and button numbers by 1 between 0 and 16. Deadband and center use
        /// steps of 1 and 10, with 0 to 1000 for deadband and -1000 to 1000 for center.
        /// Sensitivities use 0.01 and 0.1 between 1 and 2. Throttle has no deadband item.
        /// </summary>
        private void GamepadMenu_OnItemLeftRight(UIMenu sender, UIMenuItem selectedItem, int index, UIMenu.Direction direction) {
            GameSettings set = GameSettings.Get;
            if (selectedItem == itemGamepadRollAxis) {
                sender.ControlIntValue(ref set.gamepadRollAxis, selectedItem, direction, 1, 1, true, 1, 8);
            }
            else if (selectedItem == itemGamepadPitchAxis) {
                sender.ControlIntValue(ref set.gamepadPitchAxis, selectedItem, direction, 1, 1, true, 1, 8);
            }
            else if (selectedItem == itemGamepadYawAxis) {
                sender.ControlIntValue(ref set.gamepadYawAxis, selectedItem, direction, 1, 1, true, 1, 8);
            }
            else if (selectedItem == itemGamepadThrottleAxis) {
                sender.ControlIntValue(ref set.gamepadThrottleAxis, selectedItem, direction, 1, 1, true, 1, 8);
            }
            else if (selectedItem == itemGamepadRollDeadband) {
                sender.ControlIntValue(ref set.gamepadRollDeadband, selectedItem, direction, 1, 10, true, 0, 1000);
            }
            else if (selectedItem == itemGamepadRollCenter) {
                sender.ControlIntValue(ref set.gamepadRollCenter, selectedItem, direction, 1, 10, true, -1000, 1000);
            }
            else if (selectedItem == itemGamepadRollSensitivity) {
                sender.ControlFloatValue(ref set.gamepadRollSensitivity, selectedItem, direction, 0.01f, 0.1f, 2, true, 1, 2);
            }
            else if (selectedItem == itemGamepadPitchDeadband) {
                sender.ControlIntValue(ref set.gamepadPitchDeadband, selectedItem, direction, 1, 10, true, 0, 1000);
            }
            else if (selectedItem == itemGamepadPitchCenter) {
                sender.ControlIntValue(ref set.gamepadPitchCenter, selectedItem, direction, 1, 10, true, -1000, 1000);
            }
            else if (selectedItem == itemGamepadPitchSensitivity) {
                sender.ControlFloatValue(ref set.gamepadPitchSensitivity, selectedItem, direction, 0.01f, 0.1f, 2, true, 1, 2);
            }
            else if (selectedItem == itemGamepadYawDeadband) {
                sender.ControlIntValue(ref set.gamepadYawDeadband, selectedItem, direction, 1, 10, true, 0, 1000);
            }
            else if (selectedItem == itemGamepadYawCenter) {
                sender.ControlIntValue(ref set.gamepadYawCenter, selectedItem, direction, 1, 10, true, -1000, 1000);
            }
            else if (selectedItem == itemGamepadYawSensitivity) {
                sender.ControlFloatValue(ref set.gamepadYawSensitivity, selectedItem, direction, 0.01f, 0.1f, 2, true, 1, 2);
            }
            else if (selectedItem == itemGamepadThrottleCenter) {
                sender.ControlIntValue(ref set.gamepadThrottleCenter, selectedItem, direction, 1, 10, true, -1000, 1000);
            }
            else if (selectedItem == itemGamepadThrottleSensitivity) {
                sender.ControlFloatValue(ref set.gamepadThrottleSensitivity, selectedItem, direction, 0.01f, 0.1f, 2, true, 1, 2);
            }
            else if (selectedItem == itemGamepadFireButton) {
                sender.ControlIntValue(ref set.gamepadFireButton, selectedItem, direction, 1, 1, true, 0, 16);
            }
            else if (selectedItem == itemGamepadUnstuckButton) {
                sender.ControlIntValue(ref set.gamepadUnstuckButton, selectedItem, direction, 1, 1, true, 0, 16);
            }
            else if (selectedItem == itemGamepadFlipButton) {
                sender.ControlIntValue(ref set.gamepadFlipButton, selectedItem, direction, 1, 1, true, 0, 16);
            }
            else if (selectedItem == itemGamepadCamButton) {
                sender.ControlIntValue(ref set.gamepadCamButton, selectedItem, direction, 1, 1, true, 0, 16);
            }
            else if (selectedItem == itemGamepadArmButton) {
                sender.ControlIntValue(ref set.gamepadArmButton, selectedItem, direction, 1, 1, true, 0, 16);
            }
        }

        private void CreateItemsMenuPhysx() {
            GameSettings set = GameSettings.Get;
            itemPhysxGravity = new UIMenuNumberValueItem("Gravity Scale", set.physxGScale, "Simple gravity multiplier. For fast outdoor flying >1 is probably more fun and for indoor flying <1 is probably easier.");
            itemPhysxCollision = new UIMenuItem("Collision", set.physxColl, "Toggle drone collision.");
            itemPhysxUsePID =  new UIMenuItem("Use PID", set.pidEnable, "The desired rotation of the drone is achieved by a PID Controller in real world. When disabled the rotation gets set, undermines physics.");
            itemPhysxP = new UIMenuNumberValueItem("P", set.pidP, "Term P");
            itemPhysxI = new UIMenuNumberValueItem("I", set.pidI, "Term I");
            itemPhysxD = new UIMenuNumberValueItem("D", set.pidD, "Term D");

            physxSubMenu.AddMenuItem(itemPhysxGravity);
            physxSubMenu.AddMenuItem(itemPhysxCollision);
            physxSubMenu.AddMenuItem(itemPhysxUsePID);
            physxSubMenu.AddMenuItem(itemPhysxP);
            physxSubMenu.AddMenuItem(itemPhysxI);
            physxSubMenu.AddMenuItem(itemPhysxD);
            // The select handler repeats these three calls whenever PID is toggled, so the term
            // items stay in step with pidEnable.
            physxSubMenu.SetEnabledItem(itemPhysxP, set.pidEnable);
            physxSubMenu.SetEnabledItem(itemPhysxI, set.pidEnable);
            physxSubMenu.SetEnabledItem(itemPhysxD, set.pidEnable);

            physxSubMenu.OnItemLeftRight += new ItemLeftRightEvent(PhysxMenu_OnItemLeftRight);
            physxSubMenu.OnItemSelect += new ItemSelectEvent(PhysxMenu_OnItemSelect);
        }

        /// <summary>
        /// Handles the two bool items in the Physx submenu; the two if blocks are exclusive because
        /// item is a single object.
        /// </summary>
        private void PhysxMenu_OnItemSelect(UIMenu sender, UIMenuItem item, int index) {
            GameSettings set = GameSettings.Get;

            if (item == itemPhysxCollision) {
                sender.ControlBoolValue(ref set.physxColl, item);
                // The collider is rebuilt so the new collision flag takes effect on the live
                // drone.
                drone.ApplyCollider();
            }
            if (item == itemPhysxUsePID) {
                sender.ControlBoolValue(ref set.pidEnable, item);
                drone.ApplyPID();
                physxSubMenu.SetEnabledItem(itemPhysxP, set.pidEnable);
                physxSubMenu.SetEnabledItem(itemPhysxI, set.pidEnable);
                physxSubMenu.SetEnabledItem(itemPhysxD, set.pidEnable);
            }
        }

        private void PhysxMenu_OnItemLeftRight(UIMenu sender, UIMenuItem item, int index, UIMenu.Direction direction) {
            GameSettings set = GameSettings.Get;

            if (item == itemPhysxGravity) {
                sender.ControlFloatValue(ref set.physxGScale, item, direction, 0.1f, 0.5f, 2, true, 0.5f, 2);
                drone.ApplyDragThrust();
                drone.ApplyCollider();
            }
            if (item == itemPhysxP) {
                sender.ControlFloatValue(ref set.pidP, item, direction, 0.1f, 0.5f, 2, true, 0, 10);
            }
            if (item == itemPhysxI) {
                sender.ControlFloatValue(ref set.pidI, item, direction, 0.1f, 0.5f, 2, true, 0, 10);
            }
            if (item == itemPhysxD) {
                sender.ControlFloatValue(ref set.pidD, item, direction, 0.1f, 0.5f, 2, true, 0, 10);
            }

            if (item == itemPhysxP || item == itemPhysxI || item == itemPhysxD) {
                drone.ApplyPID();
            }
        }

        /// <summary>
        /// Builds the Visual submenu of bool items for HUD, OSD, reticle, stick display, trails,
        /// collision box, model and props.
        /// </summary>
        private void CreateItemsMenuVisual() {
            GameSettings set = GameSettings.Get;
            itemVisualHideHUD = new UIMenuItem("Hide Game HUD", set.hideHUD, "Hides HUD and mini map.");
            itemVisualShowReticle = new UIMenuItem("Reticle", set.showReticle, "Displays a reticle in the center.");
            itemVisualShowStick = new UIMenuItem("Sticks", set.showStickCam, "Prints the stick position on the bottom of the screen. Intended for screen capture.");
            itemVisualShowTrails = new UIMenuItem("Trails", set.showTrails, "Adds some particle effects at the prop positions.");
            itemVisualShowCollisionBox = new UIMenuItem("Collision Box Visible", set.showCollider, "Visibility of the collision box model, which is does all the physics.");
            itemVisualShowDroneModel = new UIMenuItem("Drone Model Visible", set.showModel, "Visibility of the drone model, which is attached to the collsion box.");
            itemVisualShowProps = new UIMenuItem("Props Visible", set.showProps, "Visibility of the drone propellers.");
            itemVisualShowOSD = new UIMenuItem("OSD Visible", set.showOSD, "Visibility of OSD.");

            // Items are added in a different order from the one they are built in, with OSD placed
            // second.
            visualSubMenu.AddMenuItem(itemVisualHideHUD);
            visualSubMenu.AddMenuItem(itemVisualShowOSD);
            visualSubMenu.AddMenuItem(itemVisualShowReticle);
            visualSubMenu.AddMenuItem(itemVisualShowStick);
            visualSubMenu.AddMenuItem(itemVisualShowTrails);
            visualSubMenu.AddMenuItem(itemVisualShowCollisionBox);
            visualSubMenu.AddMenuItem(itemVisualShowDroneModel);
            visualSubMenu.AddMenuItem(itemVisualShowProps);
            visualSubMenu.OnItemSelect += new ItemSelectEvent(VisualMenu_OnItemSelect);
        }

        /// <summary>
        /// Toggles the matching visibility setting. Only trails, collision box, drone model and
        /// props call ApplyVisual; HUD, OSD, reticle and stick changes are only written to
        /// GameSettings here.
        /// </summary>
        private void VisualMenu_OnItemSelect(UIMenu sender, UIMenuItem item, int index) {
            GameSettings set = GameSettings.Get;
            if (item == itemVisualHideHUD) {
                sender.ControlBoolValue(ref set.hideHUD, item);
            }
            else if (item == itemVisualShowOSD) {
                sender.ControlBoolValue(ref set.showOSD, item);
            }
            else if (item == itemVisualShowReticle) {
                sender.ControlBoolValue(ref set.showReticle, item);
            }
            else if (item == itemVisualShowStick) {
                sender.ControlBoolValue(ref set.showStickCam, item);
            }
            else if (item == itemVisualShowTrails) {
                sender.ControlBoolValue(ref set.showTrails, item);
            }
            else if (item == itemVisualShowCollisionBox) {
                sender.ControlBoolValue(ref set.showCollider, item);
            }
            else if (item == itemVisualShowDroneModel) {
                sender.ControlBoolValue(ref set.showModel, item);
            }
            else if (item == itemVisualShowProps) {
                sender.ControlBoolValue(ref set.showProps, item);
            }

            if (item == itemVisualShowTrails || item == itemVisualShowCollisionBox || item == itemVisualShowDroneModel || item == itemVisualShowProps) {
                drone.ApplyVisual();
            }
        }

        /// <summary>
        /// Builds the Gameplay submenu with the invincibility and police wanted toggles.
        /// </summary>
        private void CreateItemsMenuGameplay() {
            GameSettings set = GameSettings.Get;
            itemGameplayInvincible = new UIMenuItem("Invincible", set.gameplayIsInvincible, "Is invincible.");
            itemGameplayCanBeWanted = new UIMenuItem("Police Wanted", set.gameplayCanBeWanted, "Can be wanted by police.");

            gameplaySubMenu.AddMenuItem(itemGameplayInvincible);
            gameplaySubMenu.AddMenuItem(itemGameplayCanBeWanted);
            gameplaySubMenu.OnItemSelect += new ItemSelectEvent(GameplayMenu_OnItemSelect);
        }

        /// <summary>
        /// Toggles the chosen gameplay setting.
        /// </summary>
        private void GameplayMenu_OnItemSelect(UIMenu sender, UIMenuItem item, int index) {
            GameSettings set = GameSettings.Get;
            if (item == itemGameplayInvincible) {
                sender.ControlBoolValue(ref set.gameplayIsInvincible, item);
            }
            else if (item == itemGameplayCanBeWanted) {
                sender.ControlBoolValue(ref set.gameplayCanBeWanted, item);
            }

            // Invincibility is pushed to the player's character at once; the wanted setting is
            // only written to GameSettings here.
            if (item == itemGameplayInvincible) {
                Game.Player.Character.IsInvincible = set.gameplayIsInvincible;
            }
        }

        /// <summary>
        /// Builds the Exit submenu, whose two entries only record the requested exit mode.
        /// </summary>
        private void CreateItemsMenuExit() {
            itemExitBackToPlayer = new UIMenuItem("Go back to player", "Exit drone mode and go back to start location.");
            itemExitTeleport = new UIMenuItem("Teleport player here", "Exit drone mode but teleport player to current location.");

            exitSubMenu.AddMenuItem(itemExitBackToPlayer);
            exitSubMenu.AddMenuItem(itemExitTeleport);
            // Selecting either entry only sets exitModCode; leaving drone mode is up to the code
            // that reads ExitModCode.
            exitSubMenu.OnItemSelect += new ItemSelectEvent((sender, item, index) => {
                if (item == itemExitBackToPlayer) {
                    exitModCode = ExitModCodeEnum.BackToPlayer;
                }
                else if (item == itemExitTeleport) {
                    exitModCode = ExitModCodeEnum.TeleportHere;
                }
            });
        }

        /// <summary>
        /// Must be called every frame. ProcessMenus runs input and drawing for all menus, and then
        /// each overlay is drawn only while its submenu has made it visible.
        /// </summary>
        public void Update() {
            menuPool.ProcessMenus();

            if (curvePlot.IsVisible) {
                curvePlot.Draw();
            }

            if (gamepadAxis.IsVisible) {
                gamepadAxis.Draw();
            }
        }

        /// <summary>
        /// Passes the open/close request straight to the pool.
        /// </summary>
        public void OpenCloseLastMenu() {
            menuPool.OpenCloseLastMenu();
        }

        /// <summary>
        /// Handler for the pool's main-menu enter event; it calls LoadSettings on the same
        /// singleton that every handler writes through ref.
        /// </summary>
        private void OnMenuEnter() {
            GameSettings.Get.LoadSettings();
        }

        /// <summary>
        /// Handler for the pool's main-menu quit event; it saves the current settings.
        /// </summary>
        private void OnMenuExit() {
            GameSettings.Get.SaveSettings();
        }

        /// <summary>
        /// Handler for the main menu's own exit event; it saves settings as well.
        /// </summary>
        private void OnMainMenuExit(UIMenu sender) {
            GameSettings.Get.SaveSettings();
        }

        /// <summary>
        /// Values read through ExitModCode; NoExit means no exit entry has been chosen since
        /// construction.
        /// </summary>
        public enum ExitModCodeEnum {
            NoExit = 0,
            BackToPlayer = 1,
            TeleportHere = 2,
        }
    }
}
