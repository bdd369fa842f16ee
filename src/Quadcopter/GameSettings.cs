using System.IO;
using System.Reflection;
using System.Xml.Serialization;

namespace Quadcopter {
    /// <summary>
    /// The mod's settings, one shared instance (Get) whose public fields are stored in
    /// scripts/Quadcopter/settings.xml under the game folder.
    /// </summary>
    public class GameSettings {
        /// <summary>
        /// The order matches the camera list of GameMenu, which casts it to the list index.
        /// </summary>
        public enum CameraMode {
            FirstPerson,
            ThirdPerson,
            Follow,
            PlayerDynamic
        }

        public static GameSettings Get { get; } = new GameSettings();

        private static readonly string settingsPath = Path.Combine("scripts", "Quadcopter", "settings.xml");

        public float audioVolume = 1;

        public CameraMode camMode = CameraMode.FirstPerson;
        public int camDrone1FOV = 90;
        public int camDrone1Tilt = 20;
        public int camDrone3FOV = 90;
        public int camDrone3Tilt = 0;
        public float camDrone3YPos = -1.0f;
        public float camDrone3ZPos = 0.05f;
        public int camClone1CloseFOV = 70;
        public int camClone1FarFOV = 20;
        public float camFollowDistance = 3;

        // Actual rates, Betaflight's defaults.
        public float contActualCenterSensP = 70;
        public float contActualCenterSensR = 70;
        public float contActualCenterSensY = 70;
        public float contActualMaxRateP = 670;
        public float contActualMaxRateR = 670;
        public float contActualMaxRateY = 670;
        public float contActualExpoP = 0;
        public float contActualExpoR = 0;
        public float contActualExpoY = 0;

        // droneMaxVel is never 0 and droneMaxRelLoad never negative (Drone.ApplyDragThrust).
        public float droneMass = 1;
        public float droneMaxRelLoad = 1;
        public float droneMaxVel = 30;
        public bool drone3DFly = false;
        public bool droneNoThrustDown = true;
        public bool droneAcroMode = true;
        public bool droneArming = false;

        public bool gamepadUseDirectInput = false;
        // Axes 1 to 8 and buttons 0 to 16 as GamePad numbers them.
        public int gamepadRollAxis = 3;
        public int gamepadPitchAxis = 4;
        public int gamepadYawAxis = 1;
        public int gamepadThrottleAxis = 2;
        public bool gamepadInvRoll = false;
        public bool gamepadInvPitch = false;
        public bool gamepadInvYaw = false;
        public bool gamepadInvThrottle = false;
        // Deadbands and centres in thousandths of the axis range.
        public int gamepadRollDeadband = 20;
        public int gamepadPitchDeadband = 20;
        public int gamepadYawDeadband = 20;
        public int gamepadRollCenter = 0;
        public int gamepadPitchCenter = 0;
        public int gamepadYawCenter = 0;
        public int gamepadThrottleCenter = 0;
        public float gamepadRollSensitivity = 1;
        public float gamepadPitchSensitivity = 1;
        public float gamepadYawSensitivity = 1;
        public float gamepadThrottleSensitivity = 1;
        public int gamepadFireButton = 0;
        public int gamepadUnstuckButton = 1;
        public int gamepadFlipButton = 2;
        public int gamepadCamButton = 3;
        public int gamepadArmButton = 4;

        public float physxGScale = 1;
        public bool physxColl = true;
        public bool pidEnable = true;
        public float pidP = 8;
        public float pidI = 0;
        public float pidD = 4;

        public bool hideHUD = false;
        public bool showReticle = false;
        public bool showStickCam = false;
        public bool showTrails = false;
        public bool showCollider = false;
        public bool showModel = true;
        public bool showProps = true;
        public bool showOSD = true;

        public bool gameplayIsInvincible = true;
        public bool gameplayCanBeWanted = true;

        /// <summary>
        /// Copies the stored values into this instance, when the settings file exists.
        /// </summary>
        public void LoadSettings() {
            if (!File.Exists(settingsPath))
                return;
            GameSettings loaded;
            using (StreamReader reader = new StreamReader(settingsPath)) {
                loaded = (GameSettings)new XmlSerializer(typeof(GameSettings)).Deserialize(reader);
            }
            // Fields are copied, not the instance replaced: callers keep Get in locals.
            foreach (FieldInfo field in typeof(GameSettings).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
                field.SetValue(this, field.GetValue(loaded));
            }
        }

        /// <summary>
        /// Writes all the fields to the settings file, creating its folder.
        /// </summary>
        public void SaveSettings() {
            Directory.CreateDirectory(Path.GetDirectoryName(settingsPath));
            using (StreamWriter writer = new StreamWriter(settingsPath)) {
                new XmlSerializer(typeof(GameSettings)).Serialize(writer, this);
            }
        }
    }
}
