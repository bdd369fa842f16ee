/*
 * Draws a flight-video style overlay for a Drone: a centre reticle, telemetry text on the left,
 * the distance to the home point at the top, a home marker projected into the view and an arrow
 * that turns toward home. Sprites and text elements are built once in the constructor on a fixed
 * 1280x720 layout. Draw only rewrites captions, positions and rotation before drawing them, and
 * does nothing while IsVisible is false.
 */
using GTA.Math;
using GTA.UI;
using System.Drawing;
using Size = System.Drawing.Size;
using GTA.Native;

namespace Quadcopter
{
	class OSD_Betaflight
	{
		public bool IsVisible { get; set; }

		//Sprites
		private CustomSprite reticleSprite;
		private CustomSprite homePointSprite;
		private CustomSprite homePointSpriteStatic;
		private CustomSprite arrowDirSprite;

		//Properties
		Point centerScreen;
		Color osdColor;

		//Text elements
		TextElement textSpeed;
		TextElement textHeight;
		TextElement textAlt;
		TextElement textGround;
		TextElement textCamAngle;
		TextElement textDistance;
		TextElement textDisarmed;

		public OSD_Betaflight()
		{
			IsVisible = true;
			osdColor = Color.FromArgb(180, Color.White);

			// Every layout position below is given on this 1280x720 canvas, so centerScreen is
			// (640, 360).
			Size resolution = new Size(1280, 720);
			centerScreen = new Point()
			{
				X = resolution.Width / 2,
				Y = resolution.Height / 2
			};

			reticleSprite = new CustomSprite("scripts/Quadcopter/img/reticle.png", new SizeF(30f, 30f), centerScreen, osdColor);
			homePointSprite = new CustomSprite("scripts/Quadcopter/img/home.png", new SizeF(40f, 40f), centerScreen, osdColor);
			// The static home icon sits 35 units left of the direction arrow; both are at y = 50,
			// near the top centre.
			homePointSpriteStatic = new CustomSprite("scripts/Quadcopter/img/home.png", new SizeF(30f, 30f), new Point(centerScreen.X - 35, 50), osdColor);
			arrowDirSprite = new CustomSprite("scripts/Quadcopter/img/arrow.png", new SizeF(40f, 40f), new Point(centerScreen.X, 50), osdColor);

			// Text elements:
			GTA.UI.Font font = GTA.UI.Font.ChaletComprimeCologne;

			// Hud Top Left
			textSpeed = new TextElement("SPEED", new PointF(25, 100), 0.7f, osdColor, font, Alignment.Left);
			// Left-column rows are 50 units apart, starting at y = 100.
			textHeight = new TextElement("HEIGHT", new PointF(25, 150), 0.7f, osdColor, font, Alignment.Left);
			textAlt = new TextElement("ALTITUDE", new PointF(25, 200), 0.7f, osdColor, font, Alignment.Left);
			textGround = new TextElement("GROUND", new PointF(25, 250), 0.7f, osdColor, font, Alignment.Left);
			textCamAngle = new TextElement("CAM ANGLE", new PointF(25, 300), 0.7f, osdColor, font, Alignment.Left);

			// Hud Middle 
			textDistance = new TextElement("DISTANCE", new PointF(centerScreen.X - 60, 5), 0.7f, osdColor, font, Alignment.Left);

			textDisarmed = new TextElement("DISARMED", new PointF(centerScreen.X, centerScreen.Y + 50), 0.7f, osdColor, font);
		}

		public void Draw(in Drone drone)
		{
			if (!IsVisible) return;

			reticleSprite.Draw();
			// Multiplying by 3.6 converts metres per second to km/h, so 10 m/s shows as 36 km/h.
			// The distance is horizontal only and ignores height.
			var speed = drone.DroneEntity.Speed * 3.6f;
			var distance = drone.Position.DistanceTo2D(drone.HomePoint);

			textSpeed.Caption = $"SPEED: {speed:0} km/h";
			textHeight.Caption = $"HEIGHT: {drone.HeightFromHomePoint():0.0} m";
			textAlt.Caption = $"ALTITUDE: {drone.Position.Z:0.0} m";
			textGround.Caption = $"GROUND DIST: {drone.DroneEntity.HeightAboveGround:0.0} m";
			textCamAngle.Caption = $"CAM ANGLE: {GameSettings.Get.camDrone1Tilt}";
			textDistance.Caption = $"DISTANCE: {distance:0} m";

			textSpeed.Draw();
			textHeight.Draw();
			textAlt.Draw();
			textGround.Draw();
			textCamAngle.Draw();
			textDistance.Draw();

			// DISARMED appears only when arming is enabled in settings and the drone is not armed.
			if (GameSettings.Get.droneArming)
			{
				if (!drone.IsArmed)
					textDisarmed.Draw();
			}

			homePointSpriteStatic.Draw();

			// Within 5 m horizontally of home, the projected marker is skipped; the static icon
			// and the arrow are still drawn.
			if (distance > 5)
			{
				DrawHomePoint(in drone);
			}

			DrawHomeArrowDirection(in drone);
		}

		private unsafe void DrawHomePoint(in Drone drone)
		{
			// Calculate position on screen
			// The limit to be drawn on screen considers that the home point is at the back of the drone and does not use camera
			float offX = 0.0f;
			float offY = 0.0f;

			// The native writes normalised 0..1 screen coordinates through the two pointers, which
			// is why the method is unsafe. Below, x values at or under 0.1 are pushed to 0.02 and
			// values at or over 0.8 to 0.97.
			Function.Call<bool>(Hash.GET_HUD_SCREEN_POSITION_FROM_WORLD_POSITION, drone.HomePoint.X, drone.HomePoint.Y, drone.HomePoint.Z, &offX, &offY);

			// Check min and max
			if (offX <= 0.1f) offX = 0.02f;
			else if (offX >= 0.8) offX = 0.97f;
			// y is pinned the same way: 0.1 or less becomes 0.05, 0.9 or more becomes 0.95, and
			// values in between pass unchanged.
			if (offY <= 0.1f) offY = 0.05f;
			else if (offY >= 0.9f) offY = 0.95f;

			// Convert to monitor pixels
			PointF posPointHome = GTA.UI.Screen.WorldToScreen(drone.HomePoint);

			// A non-positive coordinate from WorldToScreen falls back to the clamped fraction
			// times the screen size; e.g. offX 0.05 becomes 0.02, which places the marker at 2% of
			// Screen.Width, on the left edge.
			if (posPointHome.X <= 0)
				posPointHome.X = GTA.UI.Screen.Width * offX;
			if (posPointHome.Y <= 0)
				posPointHome.Y = GTA.UI.Screen.Height * offY;

			homePointSprite.Position = posPointHome;
			homePointSprite.Draw();
		}

		private void DrawHomeArrowDirection(in Drone drone)
		{
			// Calculate a 2D direction (depends only in 2 axis: X and Y) from the drone to the home  
			Vector3 dirDroneToHome = drone.HomePoint - drone.Position;
			// Zeroing Z before normalising keeps the angle in the horizontal plane, so climbing or
			// tilting does not turn the arrow.
			dirDroneToHome.Z = 0.0f;
			dirDroneToHome.Normalize();

			// Front vector
			Vector3 frontDrone = drone.Rotation * Vector3.RelativeFront;
			frontDrone.Z = 0.0f;
			frontDrone.Normalize();

			// Signed angle about world up from the home direction to the drone's flattened
			// heading: it is 0 when the drone faces home, and its sign says which way to turn. The
			// result becomes the arrow sprite's rotation.
			float angle = Vector3.SignedAngle(dirDroneToHome, frontDrone, Vector3.WorldUp);

			// Apply to sprite
			arrowDirSprite.Rotation = angle;
			arrowDirSprite.Draw();
		}
	}
}
