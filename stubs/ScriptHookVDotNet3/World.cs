// Stand-in for the script hook's GTA namespace: entities, cameras and the game over a tiny simulated world (see StandIn).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public enum BlipSprite { Standard = 1 }
    public enum WeaponHash : uint { RPG = 2982836145 }
    public enum Bone { SkelRightHand = 57005 }

    [Flags]
    public enum AnimationFlags { None = 0, Loop = 1, UpperBodyOnly = 16 }

    /// <summary>The pad controls that the mod reads.</summary>
    public enum Control
    {
        FrontendAxisX, FrontendAxisY, FrontendRightAxisX, FrontendRightAxisY, FrontendLt, FrontendRt,
        FrontendAccept, FrontendCancel, FrontendX, FrontendY, FrontendLb, FrontendRb, FrontendSelect, FrontendPause,
        FrontendLs, FrontendRs, FrontendUp, FrontendDown, FrontendLeft, FrontendRight
    }

    public struct Model
    {
        public string Name { get; }

        public Model(string name) { Name = name; }

        public static implicit operator Model(string name) => new Model(name);

        /// <summary>Every model exists and loads at once, except the null name and the ones a test marks missing.</summary>
        public bool IsLoaded => Name != null && !StandIn.MissingModels.Contains(Name);
        public bool IsCollisionLoaded => IsLoaded;
        public bool Request(int timeout) => IsLoaded;
        public bool RequestCollision(int timeout) => IsLoaded;

        public static bool operator ==(Model a, Model b) => a.Name == b.Name;
        public static bool operator !=(Model a, Model b) => a.Name != b.Name;
        public override bool Equals(object obj) => obj is Model m && m == this;
        public override int GetHashCode() => Name == null ? 0 : Name.GetHashCode();
    }

    public class Entity
    {
        internal Vector3 position;
        internal Quaternion quaternion = Quaternion.Identity;
        internal Vector3 velocity, angularVelocity, accel, angularAccel;
        internal bool hasPhysics, dynamic = true, deleted;
        internal float mass = 1, gravityScale = 1;
        internal Entity parent;
        internal Vector3 attachOffset;
        internal Quaternion attachRotation = Quaternion.Identity;

        public Model Model { get; }
        public bool IsCollisionEnabled { get; set; } = true;
        public bool IsRecordingCollisions { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsPositionFrozen { get; set; }
        public bool IsInvincible { get; set; }
        public bool HasCollided { get; internal set; }
        /// <summary>
        /// Always false here; the script hook asks the game whether the entity is in water.
        /// </summary>
        public bool IsInWater => false;
        public int Opacity { get; set; } = 255;

        internal Entity(Model model, Vector3 pos) { Model = model; position = pos; }

        public Vector3 Position
        {
            get { return parent == null ? position : parent.Position + parent.Quaternion * attachOffset; }
            set { position = value; }
        }

        public Quaternion Quaternion
        {
            get { return parent == null ? quaternion : parent.Quaternion * attachRotation; }
            set { quaternion = value; quaternion.Normalize(); }
        }

        /// <summary>Euler degrees (pitch, roll, yaw).</summary>
        public Vector3 Rotation
        {
            get { return StandIn.ToEuler(Quaternion); }
            set { Quaternion = Quaternion.Euler(value); }
        }

        public Vector3 Velocity
        {
            get { return parent == null ? velocity : parent.Velocity; }
            set { velocity = value; }
        }

        public float Speed => Velocity.Length();
        public Vector3 ForwardVector => Quaternion * Vector3.UnitY;
        public float Heading
        {
            get { float h = Rotation.Z; return h < 0 ? h + 360 : h; }
            set { Rotation = new Vector3(0, 0, value); }
        }
        /// <summary>The ground is the plane z = 0.</summary>
        public float HeightAboveGround => Position.Z;
        public bool IsAttached() => parent != null;

        public Blip AddBlip()
        {
            var blip = new Blip(this);
            StandIn.blips.Add(blip);
            return blip;
        }

        public void AttachTo(Entity entity, Vector3 offset, Vector3 rotation = default(Vector3))
        {
            parent = entity;
            attachOffset = offset;
            attachRotation = Quaternion.Euler(rotation);
        }

        public void AttachTo(EntityBone bone, Vector3 offset, Vector3 rotation)
        {
            AttachTo(bone.Owner, offset, rotation);
        }

        public void Delete()
        {
            deleted = true;
            StandIn.entities.Remove(this);
        }
    }

    public class Prop : Entity
    {
        internal Prop(Model model, Vector3 pos) : base(model, pos) { }
    }

    public class EntityBone
    {
        public Entity Owner { get; }
        internal EntityBone(Entity owner) { Owner = owner; }
    }

    public class PedBoneCollection
    {
        readonly Ped ped;
        internal PedBoneCollection(Ped ped) { this.ped = ped; }
        /// <summary>
        /// Any bone gives the ped itself here, so attaching to a hand attaches at the ped's origin;
        /// the script hook gives the bone with that id.
        /// </summary>
        public EntityBone this[Bone bone] => new EntityBone(ped);
    }

    public class TaskInvoker
    {
        /// <summary>The stand-in world has no animation.</summary>
        public void PlayAnimation(string animDict, string animName, float blendInSpeed, float blendOutSpeed, int duration, AnimationFlags flags, float playbackRate) { }
    }

    public class Ped : Entity
    {
        internal Ped(Model model, Vector3 pos) : base(model, pos) { }

        public TaskInvoker Task => new TaskInvoker();
        public PedBoneCollection Bones => new PedBoneCollection(this);

        public Ped Clone(float heading)
        {
            var ped = new Ped(Model, Position) { Heading = heading };
            StandIn.entities.Add(ped);
            return ped;
        }
    }

    public class Player
    {
        public Ped Character { get; internal set; }
        /// <summary>
        /// A plain value here; in the script hook it reads and sets the game's wanted level.
        /// </summary>
        public int WantedLevel { get; set; }
    }

    public class Blip
    {
        public Entity Entity { get; }
        public BlipSprite Sprite { get; set; }
        public int Rotation { get; set; }
        internal Blip(Entity entity) { Entity = entity; }
        public void Delete() { StandIn.blips.Remove(this); }
    }

    public class Camera
    {
        internal Vector3 position, rotation;
        internal Entity parent;
        internal Vector3 attachOffset;
        internal Vector3? pointAt;

        public float FieldOfView { get; set; }
        public float NearClip { get; set; }

        internal Camera(Vector3 pos, Vector3 rot, float fov) { position = pos; rotation = rot; FieldOfView = fov; }

        public Vector3 Position
        {
            get { return parent == null ? position : parent.Position + parent.Quaternion * attachOffset; }
            set { position = value; parent = null; }
        }

        /// <summary>Euler degrees (pitch, roll, yaw); a camera pointed at a spot looks at it.</summary>
        public Vector3 Rotation
        {
            get
            {
                if (pointAt == null)
                    return rotation;
                Vector3 d = pointAt.Value - Position;
                float pitch = (float)(System.Math.Atan2(d.Z, System.Math.Sqrt(d.X * d.X + d.Y * d.Y)) * 180 / System.Math.PI);
                float yaw = (float)(System.Math.Atan2(-d.X, d.Y) * 180 / System.Math.PI);
                return new Vector3(pitch, 0, yaw);
            }
            set { rotation = value; pointAt = null; }
        }

        /// <summary>Activating a camera while script cameras render makes it the rendering one.</summary>
        public bool IsActive
        {
            get { return StandIn.rendering == this; }
            set
            {
                if (value && StandIn.rendering != null)
                    StandIn.rendering = this;
            }
        }

        public void AttachTo(Entity entity, Vector3 offset)
        {
            parent = entity;
            attachOffset = offset;
        }

        public void PointAt(Vector3 target) { pointAt = target; }

        public void Delete()
        {
            StandIn.cameras.Remove(this);
            if (StandIn.rendering == this)
                StandIn.rendering = null;
        }
    }

    public class ParticleEffectAsset
    {
        public string Name { get; }
        public ParticleEffectAsset(string name) { Name = name; }
        /// <summary>
        /// Always loaded here, and Request always succeeds at once; the script hook asks the game
        /// to stream the asset and waits up to the timeout.
        /// </summary>
        public bool IsLoaded => true;
        public bool Request(int timeout) => true;
    }

    public class ParticleEffect
    {
        public Color Color { get; set; }
        public void Delete() { StandIn.effects.Remove(this); }
    }

    public class WeaponAsset
    {
        public WeaponHash Hash { get; }
        public WeaponAsset(WeaponHash hash) { Hash = hash; }
        public bool Request(int timeout) => true;
    }

    public static class World
    {
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround)
        {
            return CreateProp(model, position, Vector3.Zero, dynamic, placeOnGround);
        }

        public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround)
        {
            if (!model.IsLoaded)
                return null;
            if (placeOnGround)
                position.Z = 0;
            var prop = new Prop(model, position) { Rotation = rotation, dynamic = dynamic };
            StandIn.entities.Add(prop);
            return prop;
        }

        public static Camera CreateCamera(Vector3 position, Vector3 rotation, float fieldOfView)
        {
            var cam = new Camera(position, rotation, fieldOfView);
            StandIn.cameras.Add(cam);
            return cam;
        }

        /// <summary>The script camera being rendered, or null while the game's own camera renders.</summary>
        public static Camera RenderingCamera
        {
            get { return StandIn.rendering; }
            set { StandIn.rendering = value; }
        }

        public static void ShootBullet(Vector3 sourcePosition, Vector3 targetPosition, Ped owner, WeaponAsset weaponAsset, int damage, float speed)
        {
            // No bullet is fired here; only a text record of source, target and weapon is stored,
            // and owner, damage and speed are ignored, whereas the script hook fires a real shot.
            StandIn.Bullets.Add(sourcePosition + " -> " + targetPosition + " " + weaponAsset.Hash);
        }

        public static ParticleEffect CreateParticleEffect(ParticleEffectAsset asset, string effectName, Entity entity, Vector3 offset, Vector3 rotation, float scale)
        {
            // Asset, effect name, entity, offset, rotation and scale are all ignored and nothing
            // is drawn; the script hook starts the effect on the entity.
            var fx = new ParticleEffect();
            StandIn.effects.Add(fx);
            return fx;
        }
    }

    public static class Game
    {
        public static Player Player => StandIn.player;
        public static float LastFrameTime => StandIn.FrameTime;
        public static bool IsPaused => StandIn.Paused;
        public static bool IsKeyPressed(Keys key) => StandIn.HeldKeys.Contains(key);

        public static float GetControlValueNormalized(Control control)
        {
            float value;
            return StandIn.Pad.TryGetValue(control, out value) ? value : 0;
        }

        public static bool IsControlPressed(Control control) => GetControlValueNormalized(control) >= 0.5f;
    }

    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;

        /// <summary>The stand-in host doesn't run frames while a script waits.</summary>
        public static void Wait(int ms) { }

        internal void RaiseTick() { Tick?.Invoke(this, EventArgs.Empty); }
        internal void RaiseKeyDown(KeyEventArgs e) { KeyDown?.Invoke(this, e); }
        internal void RaiseKeyUp(KeyEventArgs e) { KeyUp?.Invoke(this, e); }
    }
}
