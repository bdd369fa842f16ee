/*
 * Camera that trails a target point at a set distance. Each Update puts a goal point on the sphere
 * of that radius around the target, along the direction toward the previous goal. It then eases
 * the real position toward the goal and aims at the target.
 */
using GTA;
using GTA.Math;

namespace Quadcopter {
    class FollowPointCam : IndieCam {
        private float distance;
        private Vector3 endPos;
        private Vector3 slerpPos;
        private Vector3 vel;

        public Vector3 Velocity { get { return this.vel; } }
        public Vector3 Position { get { return this.slerpPos; } }
        public float Distance { set { distance = value; } }

        public FollowPointCam(float distance) : base() {
            this.distance = distance;
            this.endPos = Vector3.Zero;
            this.slerpPos = Vector3.Zero;
        }

        public void SetDistance(float d) {
            distance = d;
        }

        public void Update(Vector3 point) {
            float dT = Game.LastFrameTime;

            // Keeps the previous direction from the target and resets its length to distance.
            endPos = (endPos - point).Normalized * distance + point;
            // Speed is five times the gap: a 2 m gap gives 10 m/s, so at 1/60 s the camera covers
            // 1/12 of the gap per frame.
            vel = (endPos - this.slerpPos) * 5f;
            this.slerpPos += vel * dT;

            cam.Position = this.slerpPos;
            cam.PointAt(point);
        }
        
        public Vector3 GetVel() {
            return this.vel;
        }

        public Vector3 GetPos() {
            return this.slerpPos;
        }

        public Quaternion GetQuaternion() {
            return Quaternion.Euler(cam.Rotation);
        }
    }
}
