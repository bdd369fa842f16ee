/*
 * Holds the drone's rotation, position and velocity, and mirrors a game entity whose rotation
 * differs by the fixed offset rotCollider. Read pulls values from the entity and records the
 * rotation change and frame time. Set overwrites them, and Apply writes them back with the offset
 * restored.
 */
using GTA;
using GTA.Math;

namespace Quadcopter {
    internal struct DroneState {
        /// <summary>
        /// Fixed offset between the entity's rotation and the drone's logical rotation.
        /// </summary>
        Quaternion rotCollider;
        Entity collider;
        public Quaternion rot;
        public Quaternion drot;
        public Vector3 pos;
        public Vector3 vel;
        public float deltaTime;

        public DroneState(Entity entity, Quaternion rotation) {
            collider = entity;
            rotCollider = rotation;
            rot = Quaternion.Identity;
            drot = Quaternion.Identity;
            pos = Vector3.Zero;
            vel = Vector3.Zero;
            // Stays 1 until the first Read replaces it with the frame time.
            deltaTime = 1f;
        }

        public void Set(Quaternion rotation, Vector3 position, Vector3 velocity) {
            this.deltaTime = 1f;
            this.drot = Quaternion.Identity;
            this.rot = rotation;
            this.pos = position;
            this.vel = velocity;
        }

        public void Apply() {
            collider.Position = pos;
            collider.Quaternion = rot * rotCollider;
            collider.Velocity = vel;
        }

        public void Read() {
            // Removes the offset; the conjugate is the inverse for a unit quaternion.
            Quaternion newRot = collider.Quaternion * Quaternion.Conjugate(rotCollider);

            // Computed before rot is overwritten, so it holds the change from the previous Read to
            // this one.
            drot = Quaternion.Conjugate(rot) * newRot;
            deltaTime = Game.LastFrameTime;
            pos = collider.Position;
            rot = newRot;
            vel = collider.Velocity;
        }
    }
}
