/*
 * Flies a four-rotor drone in the game world: an invisible physics prop carries the visible body,
 * arms, propellers, cameras, trails and a map blip, and each frame the drone's own forces and
 * rotation are applied to that prop. Update reads the entity state into currentState, handles
 * flip, fire, unstuck and arming, asks the controller for a target rotation and throttle, and
 * turns them into momentum and force on the collider. It then derives per-rotor speeds that drive
 * propeller audio, and aligns cameras, minimap and blip. The Apply methods push GameSettings into
 * physics, PID, cameras and visibility; the constructor calls them once and they can be called
 * again after settings change.
 */
using System;
using System.Drawing;
using GTA;
using GTA.Math;
using GTA.Native;
using GTA.UI;

namespace Quadcopter
{
    /// <summary>
    /// Owns every entity it creates and frees them in Delete; the drone's axes differ from the
    /// collider's by colliderRotLocal, and much of the code converts between the two.
    /// </summary>
    class Drone
    {
        // drone rigidbody
        // ---------------
        Entity collider;
        /// <summary>
        /// Passed only to the acro controller built in ApplyController.
        /// </summary>
        Rates rates;
        Blip blip;
        DroneController controller;
        /// <summary>
        /// Snapshot of rotation, position, velocity and rotation change, refreshed by Read at the
        /// start of Update and pushed back with Apply after direct edits.
        /// </summary>
        DroneState currentState;
        /// <summary>
        /// Created last in the constructor, so ApplyCalculatorMass only works after construction;
        /// used only by UpdateForceFromCalculator.
        /// </summary>
        DroneForceCalculator forceCalculator;
        // current momentum (relative value)
        Vector3 appliedRelMom;
        /// <summary>
        /// Throttle sent in the last UpdateForce, kept so UpdateProps can mix it into rotor speeds.
        /// </summary>
        float appliedThrottle;
        // ----------------

        // drone physical properties
        // -------------------------
        const int NUM_PROP = 4;
        /// <summary>
        /// World positions of the four rotors, recomputed each frame in UpdateAudioSources.
        /// </summary>
        Vector3[] propPosGlobal;
        /// <summary>
        /// Rotor positions in the collider's axes, ordered like prop[] and the audio sources.
        /// </summary>
        Vector3[] propPosLocal;
        
        // horizontal direction thrust
        float maxThrust;
        /// <summary>
        /// Drag factor k in a drag force of k times speed squared; sized in ApplyDragThrust so full
        /// tilted thrust is balanced at the configured top speed.
        /// </summary>
        float dragCoef;
        /// <summary>
        /// Scaled by physxGScale wherever it is used.
        /// </summary>
        const float gravity = 20.0f;
        // -------------------------

        // drone orientation
        // -----------------
        Quaternion colliderRotLocal; // collider local orientation so that forwardVector is where propellers vectors are pointing at
        Camera cam1, cam3;
        FollowPointCam camF;
        /// <summary>
        /// Rotation of camera 1 in world space, recomputed in UpdateCameras and also read by Fire,
        /// UpdateMiniMap and UpdateAudioListener.
        /// </summary>
        Quaternion cam1RotGlobal;
        Quaternion cam3RotGlobal;
        /// <summary>
        /// Camera tilt relative to the drone, a rotation about the X axis set from settings in
        /// ApplyCam.
        /// </summary>
        Quaternion cam1RotLocal;
        Quaternion cam3RotLocal;
        Vector3 camDefaultOffsetLocal; // default offset from the gimbal
        /// <summary>
        /// Rotation PID whose output becomes momentum on the collider; its gains come from
        /// ApplyPID.
        /// </summary>
        PID_Quat pidRot;
        /// <summary>
        /// Stabilised rotation target that trails the controller's target; it is set to the current
        /// rotation whenever history is reset so the PID starts without error.
        /// </summary>
        Quaternion slerpRot;
        /// <summary>
        /// Rotor speed per motor, 0 to 1 after UpdateProps, indexed like propPosLocal.
        /// </summary>
        float[] prop = new float[NUM_PROP];
        // -----------------

        // audio engine
        // ------------
        AudioHandler audio;
        // ------------

        // graphics state
        // --------------
        Prop modelBody;
        Prop[] modelArms;
        Prop[] modelProps;
        /// <summary>
        /// Tracks whether trails exist so SetTrails only creates or removes them on a change.
        /// </summary>
        bool isFxEnabled;
        int[,] ptfx = new int[NUM_PROP, 2];
        ParticleEffectAsset fxAsset;
        /// <summary>
        /// Two trail effects per rotor, indexed [rotor, 0 or 1]; null while trails are off.
        /// </summary>
        ParticleEffect[,] fxTrails;
        // --------------

        // Physics state
        // -------------
        // fire
        WeaponAsset weaponAsset;
        // -------------

        // simple AI
        // ---------
        Vector3 homePoint;
        /// <summary>
        /// Always true when arming is turned off in settings; otherwise follows the arm button as
        /// checked in CheckArm.
        /// </summary>
        bool isArmed;
        // ---------

        public AudioHandler Audio
        {
            get { return audio; }
        }

        /// <summary>
        /// Position, Velocity and Rotation return the state as read at the start of the last Update
        /// or as set by the last direct edit.
        /// </summary>
        public Vector3 Position
        {
            get { return currentState.pos; }
        }

        public Vector3 Velocity
        {
            get { return currentState.vel; }
        }

        public Quaternion Rotation
        {
            get { return currentState.rot; }
        }

        public Entity DroneEntity
        {
            get { return collider; }
        }

        /// <summary>
        /// False when models or the collider could not be created; the constructor then returns
        /// before cameras, audio and state exist.
        /// </summary>
        public bool IsOK { get; }

        public Vector3 HomePoint
        {
            get { return homePoint; }
        }
        public bool IsArmed
        {
            get { return isArmed; }
        }

        /// <summary>
        /// Copies the configured mass into the force calculator, which the constructor creates
        /// after the other Apply calls.
        /// </summary>
        public void ApplyCalculatorMass()
        {
            forceCalculator.mass = GameSettings.Get.droneMass;
        }

        /// <summary>
        /// Full thrust is gravity times (1 + droneMaxRelLoad); when the drone tilts so the vertical
        /// part of that thrust just cancels gravity, the horizontal part is sqrt(maxThrust² − g²),
        /// and dragCoef makes drag equal to it at droneMaxVel. With gravity 20, scale 1, load 1 and
        /// top speed 10: g = 20, maxThrust = 40, horizontal = sqrt(1600 − 400) ≈ 34.64, dragCoef ≈
        /// 0.346.
        /// </summary>
        public void ApplyDragThrust()
        {
            // new implementation
            // drone mass is set in ApplyCollider()
            // ------------------------------------------------------- 
            float gForce = gravity * GameSettings.Get.physxGScale;
            // horizontal thrust will be calculated to get this value composed with drone thrust
            maxThrust = gForce * (1.0f + GameSettings.Get.droneMaxRelLoad);
            dragCoef = (float)Math.Sqrt(maxThrust * maxThrust - gForce * gForce) / (GameSettings.Get.droneMaxVel * GameSettings.Get.droneMaxVel);
        }

        /// <summary>
        /// Replaces any existing controller with a new acro one and resets history, so ResetHistory
        /// needs currentState to be set beforehand.
        /// </summary>
        void ApplyController()
        {
            // select default acro
            controller = new DroneControllerAcro(rates);
            ResetHistory();
        }

        /// <summary>
        /// Sets mass and gravity scale on the collider; the -1 values are passed to the remaining
        /// parameters of the native. Collision with the world follows physxColl.
        /// </summary>
        public void ApplyCollider()
        {
            Function.Call(Hash.SET_OBJECT_PHYSICS_PARAMS,
                collider, GameSettings.Get.droneMass, GameSettings.Get.physxGScale,
                -1.0f, -1.0f, -1.0f, -1.0f, -1.0f,
                -1.0f, -1.0f, -1.0f, -1.0f);
            Function.Call(Hash.SET_ENTITY_COLLISION, collider, GameSettings.Get.physxColl, true);

            // reapply pos/vel
            Function.Call(Hash.SET_ENTITY_DYNAMIC, collider, false);
            Function.Call(Hash.SET_ENTITY_DYNAMIC, collider, true);
            currentState.Apply();
        }

        /// <summary>
        /// Clears accumulated PID terms before changing gains, so old integral and derivative
        /// history does not act under the new gains.
        /// </summary>
        public void ApplyPID()
        {
            pidRot.Reset();
            pidRot.kP = GameSettings.Get.pidP;
            pidRot.kI = GameSettings.Get.pidI;
            pidRot.kD = GameSettings.Get.pidD;
        }

        public void ApplyCam()
        {
            // Both camera tilts are rotations about X in degrees from settings, combined with the
            // drone rotation each frame in UpdateCameras.
            cam1RotLocal = Quaternion.RotationAxis(Vector3.UnitX, Utils.DegToRad(GameSettings.Get.camDrone1Tilt));
            cam3RotLocal = Quaternion.RotationAxis(Vector3.UnitX, Utils.DegToRad(GameSettings.Get.camDrone3Tilt));

            cam1.FieldOfView = GameSettings.Get.camDrone1FOV;
            cam3.FieldOfView = GameSettings.Get.camDrone3FOV;
            // Camera 3's offset is given in drone axes and turned by the inverse of
            // colliderRotLocal into the collider's axes, because the camera is attached to the
            // collider.
            Vector3 camDefaultOffset = new Vector3(0, GameSettings.Get.camDrone3YPos + 0.02f, GameSettings.Get.camDrone3ZPos);
            Matrix mDefaultRotation = Matrix.RotationQuaternion(Quaternion.Conjugate(colliderRotLocal));
            Vector3 camDefaultOffsetrotated = mDefaultRotation.TransformPoint(camDefaultOffset);
            cam3.AttachTo(collider, camDefaultOffsetrotated);

            // Only the camera for the selected mode is activated and made the rendering camera
            // here; the follow camera also gets its distance.
            switch (GameSettings.Get.camMode)
            {
                case GameSettings.CameraMode.FirstPerson:
                    cam1.IsActive = true;
                    World.RenderingCamera = cam1;
                    break;
                case GameSettings.CameraMode.ThirdPerson:
                    cam3.IsActive = true;
                    World.RenderingCamera = cam3;
                    break;
                case GameSettings.CameraMode.Follow:
                    camF.cam.IsActive = true;
                    World.RenderingCamera = camF.cam;
                    camF.SetDistance(GameSettings.Get.camFollowDistance);
                    break;
            }
            // Re-checks visibility because first person hides parts that other modes show.
            CheckVisualAccordingCamera();
        }

        public void ApplyVisual()
        {
            CheckVisualAccordingCamera();
        }

        /// <summary>
        /// In first person the trails, collider and body are hidden regardless of the show
        /// settings; in other modes each follows its own setting. Propellers follow showProps in
        /// every mode.
        /// </summary>
        void CheckVisualAccordingCamera()
        {
            if (GameSettings.Get.camMode == GameSettings.CameraMode.FirstPerson)
            {
                SetTrails(false);
                collider.IsVisible = false;
                modelBody.IsVisible = false;
            }
            else
            {
                SetTrails(GameSettings.Get.showTrails);
                collider.IsVisible = GameSettings.Get.showCollider;
                modelBody.IsVisible = GameSettings.Get.showModel;
            }

            foreach (Prop propeller in modelProps)
            {
                propeller.IsVisible = GameSettings.Get.showProps;
            }
        }
        //----------
        // Initialization
        //----------
        public Drone(Rates rates)
        {
            this.rates = rates;
            pidRot = new PID_Quat();
            appliedRelMom = Vector3.Zero;
            isFxEnabled = false;
            camDefaultOffsetLocal = new Vector3(-0.02f, 0, 0.01f);

            Ped player = Game.Player.Character;
            // Starts 2 units in front of the player and 0.25 units higher, with the player's
            // orientation and zero velocity.
            Vector3 pos = player.Position + player.ForwardVector * 2.0f; // start position - In front of the player
            pos = pos + new Vector3(0, 0, 0.25f); // For powerlines, small objects etc
            Quaternion rot = player.Quaternion;
            Vector3 vel = Vector3.Zero;

            // Home point is the ground level under the player: player Z minus height above ground,
            // e.g. Z 30.5 with 1.0 above ground gives 29.5.
            homePoint = Game.Player.Character.Position;
            homePoint.Z -= Game.Player.Character.HeightAboveGround;

            IsOK = BuildDroneModel(pos, player.Rotation);
            // On failure the cameras, blip, audio and currentState stay unset, and every later
            // member uses them.
            if (!IsOK)
                return;
            // create Blip
            blip = collider.AddBlip();
            blip.Sprite = (BlipSprite)627;
            // create camera1
            cam1 = World.CreateCamera(pos, player.Rotation, GameSettings.Get.camDrone1FOV);
            cam1.NearClip = 0.001f;
            // Both drone cameras start at the same offset; ApplyCam later moves camera 3 to its
            // configured offset.
            cam1.AttachTo(collider, camDefaultOffsetLocal); // default position
            // create camera3
            cam3 = World.CreateCamera(pos, player.Rotation, GameSettings.Get.camDrone3FOV);
            cam3.NearClip = 0.05f;
            cam3.AttachTo(collider, camDefaultOffsetLocal); // default position
            // create follow camera
            camF = new FollowPointCam(GameSettings.Get.camFollowDistance);
            camF.cam.NearClip = 0.005f;

            // Init drone state
            currentState = new DroneState(collider, colliderRotLocal);
            currentState.Set(rot, pos, vel);

            // load audio
            audio = new AudioHandler();
            audio.Initialize();
            audio.LoadSound("scripts/Quadcopter/sounds/AudioLow.wav", AudioHandler.eRPM.mid);
            audio.LoadSound("scripts/Quadcopter/sounds/AudioHigh.wav", AudioHandler.eRPM.high);
            // Audio sources start at the spawn point and are moved to the rotors each frame by
            // UpdateAudioSources.
            audio.SetSources(pos, vel);
            audio.PlaySources();

            // init propellers pos
            propPosGlobal = new Vector3[NUM_PROP];
            // setup front right, front left, rear left, rear right positions
            propPosLocal = new Vector3[] {
                new Vector3(0.5f, 0.5f, 0),
                new Vector3(0.5f, -0.5f, 0),
                new Vector3(-0.5f, -0.5f, 0),
                new Vector3(-0.5f, 0.5f, 0)
            };
            prop = new float[NUM_PROP];

            // Physics
            // -------
            // Fire
            weaponAsset = new WeaponAsset(WeaponHash.RPG);
            // Asks for the rocket weapon asset with a 3000 ms timeout; Fire uses it as the
            // projectile.
            weaponAsset.Request(3000);

            // Apply current settings to game
            // ----------------
            ApplyDragThrust();
            ApplyCollider();
            ApplyController();
            ApplyPID();
            ApplyCam();
            ApplyVisual();

            // The second vector argument puts physxGScale in its Y component, and this calculator
            // is used only by UpdateForceFromCalculator.
            forceCalculator = new DroneForceCalculator(GameSettings.Get.droneMass,
                new Vector3(0, GameSettings.Get.physxGScale, 0),
                Vector3.Zero, Quaternion.Identity);
        }

        //----------
        // Destroy
        //----------
        public void Delete()
        {
            // destroy camera
            World.RenderingCamera = null;
            audio.StopSources();
            audio.Destroy();
            cam1.Delete();
            cam3.Delete();
            camF.Delete();
            blip.Delete();

            // delete collider last(camera are attached to it)
            collider.Delete();
            modelBody.Delete();
            foreach (Prop m in modelArms)
            {
                m.Delete();
            }

            foreach (Prop m in modelProps)
            {
                m.Delete();
            }

            // Trails may be absent because SetTrails removes them and sets the array to null.
            if (fxTrails != null)
            {
                foreach (ParticleEffect fx in fxTrails)
                {
                    fx.Delete();
                }
            }
            fxTrails = null;
        }

        /// <summary>
        /// Returns a model built from null when the model or, if asked for, its collision cannot be
        /// loaded within 5000 ms per request; BuildDroneModel compares against such a model to
        /// detect failure.
        /// </summary>
        public Model RequestModel(string modelName, bool collision)
        {
            int timeout = 5000;
            Model m = new Model(modelName);
            if (!m.IsLoaded)
                m.Request(timeout);
            if (!m.IsLoaded)
            {
                // object cannot be requested, it doesn't exist and will never be created
                return new Model(null);
            }
            if (collision)
            {
                if (!m.IsCollisionLoaded)
                    m.RequestCollision(timeout);
                if (!m.IsCollisionLoaded)
                {
                    // model requested and loaded
                    // collision model requested and not loaded
                    return new Model(null);
                }
            }
            return m;
        }
        //--------------
        // Build Quadcopter
        //--------------
        bool BuildDroneModel(Vector3 position, Vector3 rotation)
        {
            // Set model
            // Collision
            Model colliderModel = RequestModel("prop_cs_phone_01", true);
            Model droneModel = RequestModel("prop_c4_final", false);
            Model armModel = RequestModel("prop_microphone_02", false);
            Model propModel = RequestModel("p_ld_frisbee_01", false);
            Model noModel = new Model(null);
            if (colliderModel == noModel || droneModel == noModel || armModel == noModel || propModel == noModel)
                return false;

            // Rotates the collider -90° about Z relative to the drone, so drone rotation times
            // colliderRotLocal gives the collider rotation, as UpdateMomentum and
            // UpdateAudioSources use.
            colliderRotLocal = Quaternion.RotationAxis(Vector3.UnitZ, Utils.DegToRad(-90)) /* local rotation */;
            collider = World.CreateProp(colliderModel, position, rotation, true, true);
            if (collider == null)
                return false;

            collider.IsCollisionEnabled = true;
            collider.IsRecordingCollisions = true;
            collider.IsVisible = false;
            // Initial mass 10.8 and gravity scale 1.0; ApplyCollider replaces them with the
            // configured values during construction.
            Function.Call(Hash.SET_OBJECT_PHYSICS_PARAMS, collider,
                10.8f, 1.0f,
                -1.0f, -1.0f, -1.0f, -1.0f, -1.0f,
                -1.0f, -1.0f, -1.0f, -1.0f);

            // Parts
            //--------
            // Body
            modelBody = World.CreateProp("prop_c4_final", position, true, true);
            // Visible parts hang off the collider through the body, so arms and propellers follow
            // the body's (-90, -90, 0) attach rotation.
            modelBody.AttachTo(collider, new Vector3(0.025f, 0, 0.01f), new Vector3(-90, -90, 0));
            modelBody.IsVisible = true;
            // Arms
            modelArms = new Prop[NUM_PROP];
            // Each arm gets its own turn and offset; the four cases cover indices 0 to 3, and the
            // offset's middle component 0.03 is shared by all arms.
            for (int i = 0; i < NUM_PROP; i++)
            {
                modelArms[i] = World.CreateProp("prop_microphone_02", Vector3.Zero, true, true);
                modelArms[i].IsCollisionEnabled = false;
                float rotZ = 0;
                float posX = 0;
                float posY = 0;
                switch (i)
                {
                    case 0:
                        rotZ = 90;
                        posX = 0.062f;
                        posY = 0.09f;
                        break;
                    case 1:
                        rotZ = 135;
                        posX = 0.095f;
                        posY = -0.08f;
                        break;
                    case 2:
                        rotZ = 225;
                        posX = -0.095f;
                        posY = -0.08f;
                        break;
                    case 3:
                        rotZ = 270;
                        posX = -0.062f;
                        posY = 0.09f;
                        break;
                }
                modelArms[i].AttachTo(modelBody, new Vector3(posX, 0.03f, posY), new Vector3(0, rotZ, 0));
            }

            // Propellers
            // ----------
            const float yOffset = 90;
            // The arrays are named for drone axes but placed into the attach offset as (yPos,
            // zPos, xPos) because of the body's attach rotation.
            float[] xOffset = { 0, 0, -0, -0 };
            const float zRot = 0;
            float[] yPos = { 0.171f, 0.17f, -0.17f, -0.171f };
            const float zPos = 0.015f;
            float[] xPos = { 0.089f, -0.162f, -0.162f, 0.089f };
            modelProps = new Prop[NUM_PROP];
            for (int i = 0; i < NUM_PROP; i++)
            {
                modelProps[i] = World.CreateProp("p_ld_frisbee_01", Vector3.Zero, true, true);
                modelProps[i].IsCollisionEnabled = false;
                modelProps[i].AttachTo(modelBody, new Vector3(yPos[i], zPos, xPos[i]), new Vector3(yOffset, xOffset[i], zRot));
                // Propellers are drawn partly transparent, at opacity 60.
                modelProps[i].Opacity = 60;
            }
            return true;
        } // END BuildDroneModel


        //----------
        // Update
        //----------
        public void Update(GamePad gamepad)
        {
            // Must come first: every later step reads currentState, and edits made by Flip or
            // Unstuck are pushed back with Apply.
            currentState.Read();

            // Controller history is reset only on contact near the ground (under 0.5), and
            // flipping is allowed only while collided or in water.
            if (collider.HasCollided || collider.IsInWater)
            {
                // reset pid and command
                if (collider.HeightAboveGround < 0.5f)
                    controller.Reset(currentState);
                // Always Do a simple backflip
                if (gamepad.ButtonFlip)
                    Flip();
            }

            if (gamepad.ButtonFire)
            {
                Fire();
            }

            if (gamepad.ButtonUnstuck)
            {
                Unstuck();

            }

            // Update Controller
            CheckArm(gamepad.ButtonArm);
            controller.Update(currentState, gamepad.StickLeft_X, gamepad.StickLeft_Y, gamepad.StickRight_X, gamepad.StickRight_Y);
            if (isArmed)
            {
                // Update orientation
                UpdateMomentum(controller.GetDesiredRot());
            }
            // Update Throttle
            float contThrottle = isArmed ? controller.GetThrottle() : 0.0f;
            UpdateForce(contThrottle);

            // Cameras are updated before the minimap, which reads cam1RotGlobal and cam3RotGlobal;
            // props before audio sources, which read prop[].
            UpdateCameras();
            UpdateMiniMap();
            UpdateProps();

            UpdateAudioListener();
            UpdateAudioSources();
        }

        /// <summary>
        /// Turns the drone 180° about its own Y axis, the forward axis used by Fire, so it lands
        /// upright if it was upside down; the history reset keeps the PID from pulling it back to
        /// the old rotation.
        /// </summary>
        void Flip()
        {
            currentState.rot = currentState.rot * new Quaternion(Vector3.UnitY, Utils.DegToRad(180));
            currentState.drot = Quaternion.Identity;
            currentState.Apply();
            ResetHistory();
        }

        /// <summary>
        /// Levels the drone, lifts it 1.5 units, stops it, and resets controller and PID so they
        /// start from the new state.
        /// </summary>
        public void Unstuck()
        {
            currentState.rot = Quaternion.Identity;
            currentState.drot = Quaternion.Identity;
            currentState.pos += new Vector3(0, 0, 1.5f);
            currentState.vel = Vector3.Zero;
            currentState.Apply();
            ResetHistory();
        }

        /// <summary>
        /// In first person shots follow camera 1, tilt included; otherwise they follow the drone's
        /// forward axis. The projectile travels from 5 to 10 units along that direction from the
        /// chosen origin, with the player's character as owner.
        /// </summary>
        void Fire()
        {
            Vector3 shootFrom, shootDir;
            if (GameSettings.Get.camMode == GameSettings.CameraMode.FirstPerson)
            {
                shootFrom = currentState.pos + currentState.rot * camDefaultOffsetLocal;
                shootDir = cam1RotGlobal * Vector3.UnitY;
            }
            else
            {
                shootFrom = currentState.pos;
                shootDir = currentState.rot * Vector3.UnitY;
            }
            Vector3 posFrom, posTo;
            posFrom = shootFrom + shootDir * 5.0f;
            posTo = shootFrom + shootDir * 10.0f;
            World.ShootBullet(posFrom, posTo, Game.Player.Character,
                    weaponAsset, 1000 /*damage*/, 200.0f /*speed*/);
        }

        /// <summary>
        /// Arming needs the button held while throttle is at most 0.01; releasing the button
        /// disarms. Both checks run in one call, so a drone just armed stays armed while the button
        /// is still held.
        /// </summary>
        void CheckArm(bool armedButton)
        {
            // if arming is not activated the drone is always armed
            
            if (!GameSettings.Get.droneArming)
            {
                isArmed = true;
                return;
            }

            // drone is disarmed
            if(!isArmed)
            {
                // check for pilot intention to start engine
                if (armedButton && controller.GetThrottle() <= 0.01)
                {
                    // History is reset before arming so the PID and slerp target start from the
                    // current rotation.
                    ResetHistory();
                    isArmed = true;
                }
            }
            // drone is armed
            if (isArmed)
            {
                // check if drone is disarmed
                if(!armedButton)
                    isArmed = false;
            }
        }
        /// <summary>
        /// Brings controller, PID and stabilised target into line with the current state; called
        /// after any jump in state.
        /// </summary>
        void ResetHistory()
        {
            controller.Reset(currentState);
            pidRot.Reset();
            slerpRot = currentState.rot;
        }

        void SetTrails(bool doEnable)
        {
            // Repeated calls with the same value do nothing; if the asset fails to load,
            // isFxEnabled stays unchanged, so a later call tries again.
            if (doEnable == isFxEnabled)
                return;
            // set trails on propellers ( 4 x 2 trails )
            if (doEnable)
            {
                fxAsset = new ParticleEffectAsset("scr_minigamegolf");
                if (!fxAsset.IsLoaded)
                {
                    if (!fxAsset.Request(3000))
                    {
                        Notification.Show("Could not load fx asset. Timeout after 3s", false);
                        return;
                    }
                }
                float[] xOffset = { 0.11f, 0.11f, -0.09f, -0.09f };
                float[] yOffset = { 0.1f, -0.1f, -0.1f, 0.1f };
                float scale = 0.6f;

                float zRotOffset = -90;
                Vector3 rot = new Vector3(0, zRotOffset, 0);
                fxTrails = new ParticleEffect[NUM_PROP, 2];
                for (int i = 0; i < NUM_PROP; i++)
                {
                    Vector3 offset = new Vector3(0, xOffset[i], yOffset[i]);
                    fxTrails[i, 0] = World.CreateParticleEffect(fxAsset, "scr_golf_ball_trail", collider,
                                offset, rot, scale);
                    fxTrails[i, 0].Color = Color.Orange;
                }
                // This pauses the script for 500 ms, so each rotor carries two trail effects
                // started at different times.
                Script.Wait(500);
                for (int i = 0; i < NUM_PROP; i++)
                {
                    Vector3 offset = new Vector3(0, xOffset[i], yOffset[i]);
                    fxTrails[i, 1] = World.CreateParticleEffect(fxAsset, "scr_golf_ball_trail", collider,
                                offset, rot, scale);
                    fxTrails[i, 1].Color = Color.Orange;
                }
            }
            else if (fxTrails != null)
            {
                foreach (ParticleEffect fx in fxTrails)
                {
                    fx.Delete();
                }
                fxTrails = null;
            }
            isFxEnabled = doEnable;
        }

        void UpdateMomentum(Quaternion desiredRot)
        {
            if (GameSettings.Get.pidEnable)
            {
                // Approximate a "spline rotation" by dynamically updating the stabilized target
                slerpRot = Quaternion.Slerp(slerpRot, desiredRot, Game.LastFrameTime * 25);
                pidRot.Update(currentState.rot, slerpRot, Game.LastFrameTime);
                Vector3 stabilizedMomentum = pidRot.GetOutput();

                // world to collider
                stabilizedMomentum = Quaternion.Conjugate(colliderRotLocal).RotateTransform(stabilizedMomentum);
                // apply momentum
                NativesExtended_ENTITY.APPLY_MOMENTUM_TO_ENTITY(collider, stabilizedMomentum, 0, false, true);

                // Compute approximate applied momentum to derive RPM (to animate props)
                Vector3 appliedMom = 0.2f * stabilizedMomentum / (pidRot.kP + pidRot.kD);
                appliedRelMom = 0.8f * appliedRelMom + 0.2f * appliedMom;
                return;
            }

            // If PID Controller is disabled use the following method to update orientation
            collider.Quaternion = desiredRot * colliderRotLocal;
            currentState.rot = desiredRot;
            appliedRelMom = Utils.QuaternionToEulerRad(currentState.drot); // deltaRot to Euler == drone momentum
        }

        /// <summary>
        /// Two forces each frame: drag against velocity, and thrust along the drone's local up axis
        /// scaled by throttle × maxThrust. At zero throttle only drag acts.
        /// </summary>
        void UpdateForce(in float contThrottle)
        {
            Vector3 force;
            Vector3 direction = currentState.vel.Normalized;
            // Drag of magnitude dragCoef * |v|^2 against the motion, as ApplyDragThrust sizes it.
            force = -direction * dragCoef * currentState.vel.LengthSquared();
            NativesExtended_ENTITY.APPLY_FORCE_TO_ENTITY_CENTER_OF_MASS(collider, force, false, false, true);

            force = currentState.rot.RotateTransform(new Vector3(0, 0, contThrottle * maxThrust));
            NativesExtended_ENTITY.APPLY_FORCE_TO_ENTITY_CENTER_OF_MASS(collider, force, false, false, true);
            appliedThrottle = contThrottle;
        }

        void UpdateForceFromCalculator(in float contThrottle)
        {
            forceCalculator.orientation = collider.Quaternion;
            forceCalculator.velocity = collider.Velocity;
            Vector3 force = forceCalculator.CalculateForce(contThrottle, 3, 2);
            NativesExtended_ENTITY.APPLY_FORCE_TO_ENTITY_CENTER_OF_MASS(collider, force, false, false, true);
            appliedThrottle = contThrottle;
        }

        /// <summary>
        /// Mixes throttle with smoothed roll, pitch and yaw into four rotor speeds, then shifts
        /// them so none is below 0 and scales them so none is above 1.
        /// </summary>
        void UpdateProps()
        {
            // prop[] : contains laws for the 4 motors
            // x,y,z stands for roll,pitch,yaw
            prop[0] = Math.Abs(appliedThrottle) + appliedRelMom.X - appliedRelMom.Y + appliedRelMom.Z;
            prop[1] = Math.Abs(appliedThrottle) - appliedRelMom.X - appliedRelMom.Y - appliedRelMom.Z;
            prop[2] = Math.Abs(appliedThrottle) - appliedRelMom.X + appliedRelMom.Y + appliedRelMom.Z;
            prop[3] = Math.Abs(appliedThrottle) + appliedRelMom.X + appliedRelMom.Y - appliedRelMom.Z;

            // check min and max to clamp
            float max = 0.0f;
            float min = 1.0f;
            for (int i = 0; i < NUM_PROP; i++)
            {
                if (prop[i] > max)
                {
                    max = prop[i];
                }
                if (prop[i] < min)
                {
                    min = prop[i];
                }
            }
            // If one of the props is negative , clamp to 0 the others
            if (min < 0)
            {
                for (int i = 0; i < NUM_PROP; i++)
                {
                    prop[i] += -min;
                }
                max += -min;
            }
            // If one of the props is greater than 1 , divide all by max
            if (max > 1.0)
            {
                for (int i = 0; i < NUM_PROP; i++)
                {
                    prop[i] /= max;
                }
            }
        }

        /// <summary>
        /// Camera rotations are the drone rotation followed by each camera's tilt; the follow
        /// camera only tracks position.
        /// </summary>
        void UpdateCameras()
        {
            cam1RotGlobal = currentState.rot * cam1RotLocal;
            cam3RotGlobal = currentState.rot * cam3RotLocal;

            cam1.Rotation = Utils.QuaternionToEuler(cam1RotGlobal);
            cam3.Rotation = Utils.QuaternionToEuler(cam3RotGlobal);
            camF.Update(currentState.pos);
        }

        /// <summary>
        /// Heading comes from the active camera's forward axis (drone's for the follow camera); the
        /// minimap is locked to it only for the two drone cameras, and the blip always turns to it.
        /// </summary>
        void UpdateMiniMap()
        {
            int mapRotation;
            Vector3 forwardVector;
            if (cam1 == World.RenderingCamera)
            {
                forwardVector = cam1RotGlobal.RotateTransform(Vector3.UnitY);
                mapRotation = (int)Utils.GetHeading(forwardVector);
                Function.Call(Hash.LOCK_MINIMAP_ANGLE, mapRotation);
            }
            else if (cam3 == World.RenderingCamera)
            {
                forwardVector = cam3RotGlobal.RotateTransform(Vector3.UnitY);
                mapRotation = (int)Utils.GetHeading(forwardVector);

                Function.Call(Hash.LOCK_MINIMAP_ANGLE, mapRotation);
            }
            else
            {
                forwardVector = currentState.rot.RotateTransform(Vector3.UnitY);
                mapRotation = (int)Utils.GetHeading(forwardVector);
                Function.Call(Hash.UNLOCK_MINIMAP_ANGLE);
            }
            blip.Rotation = mapRotation;
        }

        void UpdateAudioSources()
        {
            for (int i = 0; i < NUM_PROP; i++)
            {
                // The sources are indexed like propPosLocal and prop[], which work in the
                // collider's axes, so each sound plays at the rotor whose speed it reflects.
                propPosGlobal[i] = currentState.pos + (currentState.rot * colliderRotLocal).RotateTransform(propPosLocal[i]);
                audio.SetSourcePosVel(i, propPosGlobal[i], currentState.vel);
                audio.SetSourceSound(i, prop[i]);
            }
        }
        /// <summary>
        /// The listener follows whichever of the three cameras is rendering; if none is, the
        /// listener is left as it was.
        /// </summary>
        void UpdateAudioListener()
        {
            if (cam1 == World.RenderingCamera)
            {
                audio.SetListener(cam1.Position, currentState.vel, cam1RotGlobal);
                return;
            }
            if (cam3 == World.RenderingCamera)
            {
                audio.SetListener(cam3.Position, currentState.vel, cam3RotGlobal);
                return;
            }
            if (camF.cam == World.RenderingCamera)
            {
                audio.SetListener(camF.cam.Position, camF.GetVel(), camF.GetQuaternion());
                return;
            }
        }

        /// <summary>
        /// Example: home Z 29.5 and drone Z 40 give 10.5.
        /// </summary>
        public float HeightFromHomePoint()
        {
            return Position.Z - HomePoint.Z;
        }
    }
}
