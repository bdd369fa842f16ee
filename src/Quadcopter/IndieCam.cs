/*
 * Base for standalone scripted cameras: it creates a 90° camera at the player character's position
 * and rotation, which subclasses then steer.
 */
using GTA;
using GTA.Math;

namespace Quadcopter {
    abstract class IndieCam {
        public Camera cam;

        public IndieCam() {
            Ped player = Game.Player.Character;
            cam = World.CreateCamera(player.Position, player.Rotation, 90f);
        }

        public virtual void Delete() {
            cam.Delete();
        }

        public void SetActive() {
            this.cam.IsActive = true;
        }
    }
}
