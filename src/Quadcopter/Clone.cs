/*
 * Creates a frozen, invincible copy of a ped one metre below the original, with a map blip, a
 * controller prop in its right hand, a looping upper-body animation and a camera attached above
 * it. LookAt aims that camera at a point, narrows the field of view with distance through
 * CalculateFOV, and moves the audio listener to the clone, but only while this camera is the one
 * rendering. Delete removes the camera, blip, prop and ped.
 */
using System;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using GTA.Native;

namespace Quadcopter {
    internal class Clone {
        private Ped ped;
        private Blip blip;
        private Prop radioController;

        /// <summary>
        /// Attached 0.8 above the ped and started at the close field of view.
        /// </summary>
        public Camera cam { get; set; }
        public Vector3 Position { get { return ped.Position; } }
        public Vector3 Rotation { get { return ped.Rotation; } }

        //Contructor
        public Clone(Ped original) {
            ped = original.Clone(original.Heading);
            ped.Position = original.Position + new Vector3(0f, 0f, -1f);
            ped.Quaternion = original.Quaternion;
            ped.Heading = original.Heading;
            ped.IsCollisionEnabled = true;
            ped.IsPositionFrozen = true;
            ped.IsInvincible = true;
            blip = ped.AddBlip();
            blip.Sprite = (BlipSprite)314;
            //Quadcopter controller
            radioController = World.CreateProp("prop_controller_01", Vector3.Zero, true, false);
            radioController.AttachTo(ped.Bones[Bone.SkelRightHand], new Vector3(0.16f, 0.07f, -0.12f), new Vector3(180.0f, 105.0f, 5.0f));

            cam = World.CreateCamera(ped.Position, ped.Rotation, GameSettings.Get.camClone1CloseFOV);
            cam.NearClip = 0.6f;
            cam.AttachTo(ped, new Vector3(0, 0f, 0.8f));

            PlayAnimations();
        }

        public void Delete() {
            cam.Delete();
            blip.Delete();
            radioController.Delete();
            ped.IsCollisionEnabled = false;
            ped.IsVisible = false;
            ped.Delete();
        }

        private void PlayAnimations() {
            AnimationFlags flag = AnimationFlags.UpperBodyOnly | AnimationFlags.Loop;
            ped.Task.PlayAnimation("missarmenian3", "jimmy_playingvideogame_loop_d", 8.0f, 0.0f, -1, flag, 0);
        }

        public void RefreshCamMode() {
            // Activates the camera only in PlayerDynamic mode; other modes leave it unchanged.
            if (GameSettings.Get.camMode == GameSettings.CameraMode.PlayerDynamic) {
                this.cam.IsActive = true;
            }
        }

        public void LookAt(Vector3 lookAt, AudioHandler audio) {
            // Skips everything, including the listener update, unless this camera is the one
            // currently rendering.
            if (cam == World.RenderingCamera) {
                cam.PointAt(lookAt);
                // Distance is measured from the ped's position, not from the camera 0.8 above it.
                Vector3 camPos = ped.Position;
                cam.FieldOfView = this.CalculateFOV((lookAt - camPos).Length());

                Quaternion camQ = Quaternion.Euler(cam.Rotation);
                // Velocity is zero because the clone is frozen in place.
                audio.SetListener(camPos, Vector3.Zero, camQ);
            }
        }

        private float CalculateFOV(float distance) {
            // Computes far + 2*atan((2/d)*tan((close-far)/2)), which gives exactly close at d=2
            // and tends to far as d grows. Example with close 50 and far 10: d=4 gives
            // 2*atan(0.5*tan 20°) ≈ 20.6, plus 10 ≈ 30.6.
            return Utils.RadToDeg(2*(float) Math.Atan(2 / distance * (float) Math.Tan(Utils.DegToRad(GameSettings.Get.camClone1CloseFOV-GameSettings.Get.camClone1FarFOV)/2.0))) + GameSettings.Get.camClone1FarFOV;
        }
    }
}
