// Stand-in world behind the script hook's API: entities on the ground plane z = 0, simple rigid-body motion,
// the pad and keyboard the host sets, and each frame's drawing. Driven by the stand-in host (stubs/GameHost).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public static class StandIn
    {
        public class TextStyle
        {
            public string Caption = "";
            public float X, Y, Scale = 1, WrapEnd = 1;
            public int Font, Justify;
            public Color Color = Color.White;
        }

        public class Sprite
        {
            public string File;
            public PointF Position;
            public SizeF Size;
            public float Rotation;
            public Color Color;
        }

        public class Rect
        {
            public float X, Y, Width, Height;
            public Color Color;
            public Rect(float x, float y, float w, float h, Color c) { X = x; Y = y; Width = w; Height = h; Color = c; }
        }

        /// <summary>What one frame drew: screen-relative rectangles and texts, sprites in pixels.</summary>
        public class Frame
        {
            public List<Rect> Rects = new List<Rect>();
            public List<TextStyle> Texts = new List<TextStyle>();
            public List<Sprite> Sprites = new List<Sprite>();
            public bool HudHidden;
        }

        public const float FrameTime = 1f / 60f;
        public static readonly Vector3 PlayerStart = new Vector3(10, 20, 1);

        internal static List<Entity> entities = new List<Entity>();
        internal static List<Camera> cameras = new List<Camera>();
        internal static List<Blip> blips = new List<Blip>();
        internal static List<ParticleEffect> effects = new List<ParticleEffect>();
        internal static Camera rendering;
        internal static Player player;
        internal static TextStyle text = new TextStyle();

        public static List<Script> Scripts = new List<Script>();
        public static HashSet<Keys> HeldKeys = new HashSet<Keys>();
        public static Dictionary<Control, float> Pad = new Dictionary<Control, float>();
        public static HashSet<string> MissingModels = new HashSet<string>();
        public static List<string> Bullets = new List<string>();
        public static List<string> Notifications = new List<string>();
        public static List<string> Errors = new List<string>();
        public static bool Paused;
        public static int? MinimapAngle;
        public static Frame Current = new Frame();
        public static Frame Last = new Frame();

        public static IReadOnlyList<Entity> Entities => entities;
        public static IReadOnlyList<Blip> Blips => blips;

        static StandIn() { Reset(); }

        /// <summary>A new world with only the player standing at the start position.</summary>
        public static void Reset()
        {
            entities.Clear(); cameras.Clear(); blips.Clear(); effects.Clear();
            Scripts.Clear(); HeldKeys.Clear(); Pad.Clear(); MissingModels.Clear();
            Bullets.Clear(); Notifications.Clear(); Errors.Clear();
            rendering = null; Paused = false; MinimapAngle = null;
            Current = new Frame(); Last = new Frame();
            player = new Player { Character = new Ped("player_zero", PlayerStart) };
            entities.Add(player.Character);
        }

        /// <summary>Creates every non-abstract Script subclass of the assembly, as the hook does.</summary>
        public static void Load(Assembly assembly)
        {
            foreach (Type t in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract))
                Scripts.Add((Script)Activator.CreateInstance(t));
        }

        static void Each(Action<Script> action)
        {
            foreach (Script s in Scripts.ToList())
            {
                // A script that throws is logged to Errors and the console and still runs on later
                // frames, whereas the script hook aborts a script after an unhandled exception.
                try { action(s); }
                catch (Exception ex)
                {
                    Errors.Add(ex.ToString());
                    Console.WriteLine("script exception in " + s.GetType().FullName + ": " + ex);
                }
            }
        }

        public static void KeyDown(Keys key)
        {
            HeldKeys.Add(key);
            Each(s => s.RaiseKeyDown(new KeyEventArgs(key)));
        }

        public static void KeyUp(Keys key)
        {
            HeldKeys.Remove(key);
            Each(s => s.RaiseKeyUp(new KeyEventArgs(key)));
        }

        /// <summary>Every script's Tick, then one step of the world unless the game is paused.</summary>
        public static void RunFrame()
        {
            Current = new Frame();
            Each(s => s.RaiseTick());
            Last = Current;
            if (!Paused)
                Step();
            foreach (Entity e in entities)
                e.accel = e.angularAccel = Vector3.Zero;
        }

        internal static void Push(Entity e, int forceType, Vector3 accel, Vector3 angularAccel)
        {
            // Bit 0 of the force type makes it an impulse: it changes the velocity at once.
            if ((forceType & 1) != 0)
            {
                e.velocity += accel;
                e.angularVelocity += angularAccel;
                return;
            }
            e.accel += accel;
            e.angularAccel += angularAccel;
        }

        static void Step()
        {
            foreach (Entity e in entities)
            {
                if (!e.hasPhysics || !e.dynamic || e.IsPositionFrozen || e.parent != null)
                    continue;
                // Unlike the game's physics engine, motion is a plain step per fixed 1/60 s frame.
                // Velocity changes first, from the frame's acceleration plus gravity times the
                // entity's gravity factor, and then position changes. Spin loses 2% a frame.
                e.velocity += (e.accel + new Vector3(0, 0, -9.8f * e.gravityScale)) * FrameTime;
                e.position += e.velocity * FrameTime;
                e.angularVelocity = (e.angularVelocity + e.angularAccel * FrameTime) * 0.98f;
                float angle = e.angularVelocity.Length() * FrameTime;
                if (angle > 0)
                    e.Quaternion = new Quaternion(e.angularVelocity.Normalized, angle) * e.quaternion;
                // The ground plane z = 0 is the only thing an entity can hit. An entity with
                // collision on stops dead there with no bounce, and entities never hit each other
                // or world geometry as they would in the game.
                e.HasCollided = e.IsCollisionEnabled && e.position.Z <= 0;
                if (e.HasCollided)
                {
                    e.position.Z = 0;
                    e.velocity = e.angularVelocity = Vector3.Zero;
                }
            }
        }

        /// <summary>Euler degrees (pitch, roll, yaw) of a rotation, yaw about Z, then pitch about X, then roll about Y.</summary>
        public static Vector3 ToEuler(Quaternion q)
        {
            double pitch = System.Math.Asin(System.Math.Max(-1, System.Math.Min(1, 2 * (q.Y * q.Z + q.W * q.X))));
            double roll = System.Math.Atan2(-2 * (q.X * q.Z - q.W * q.Y), q.W * q.W - q.X * q.X - q.Y * q.Y + q.Z * q.Z);
            double yaw = System.Math.Atan2(-2 * (q.X * q.Y - q.W * q.Z), q.W * q.W - q.X * q.X + q.Y * q.Y - q.Z * q.Z);
            return new Vector3((float)(pitch * 180 / System.Math.PI), (float)(roll * 180 / System.Math.PI), (float)(yaw * 180 / System.Math.PI));
        }

        /// <summary>The camera that renders: the rendering script camera, or the game's own behind the player.</summary>
        static void View(out Vector3 pos, out Vector3 rot, out float fov)
        {
            if (rendering != null)
            {
                pos = rendering.Position; rot = rendering.Rotation; fov = rendering.FieldOfView;
                return;
            }
            // Without a rendering script camera, the game's camera is fixed 4 units back along -Y
            // and 1 up from the player. It is unrotated, with a 50° field of view, whichever way
            // the player faces.
            pos = player.Character.Position + new Vector3(0, -4, 1); rot = Vector3.Zero; fov = 50;
        }

        /// <summary>Screen-relative position of a world point; false when it is behind the camera or off screen.</summary>
        internal static bool Project(Vector3 world, out PointF screen)
        {
            Vector3 pos, rot; float fov;
            View(out pos, out rot, out fov);
            Vector3 v = Quaternion.Conjugate(Quaternion.Euler(rot)) * (world - pos);
            screen = PointF.Empty;
            if (v.Y <= 0.01f)
                return false;
            float t = (float)System.Math.Tan(fov * System.Math.PI / 360);
            screen = new PointF(0.5f + 0.5f * v.X / (v.Y * t * 16f / 9f), 0.5f - 0.5f * v.Z / (v.Y * t));
            return screen.X >= 0 && screen.X <= 1 && screen.Y >= 0 && screen.Y <= 1;
        }

        static string F(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", v.X, v.Y, v.Z);

        public static string State()
        {
            var sb = new StringBuilder();
            Ped p = player.Character;
            sb.AppendLine($"player pos {F(p.Position)} visible {p.IsVisible} frozen {p.IsPositionFrozen} collision {p.IsCollisionEnabled} invincible {p.IsInvincible} wanted {player.WantedLevel}");
            foreach (Entity e in entities)
                sb.AppendLine($"{e.GetType().Name} {e.Model.Name} pos {F(e.Position)} rot {F(e.Rotation)} vel {F(e.Velocity)} visible {e.IsVisible} attached {e.IsAttached()} collided {e.HasCollided}");
            Vector3 cpos, crot; float fov;
            View(out cpos, out crot, out fov);
            sb.AppendLine((rendering == null ? "camera game" : "camera script") + $" pos {F(cpos)} rot {F(crot)} fov {fov:0.0}");
            foreach (Blip b in blips)
                sb.AppendLine($"blip {(int)b.Sprite} on {b.Entity.Model.Name} rotation {b.Rotation}");
            sb.AppendLine($"minimap angle {(MinimapAngle.HasValue ? MinimapAngle.ToString() : "free")}; bullets {Bullets.Count}; particle effects {effects.Count}; hud hidden {Last.HudHidden}; paused {Paused}");
            return sb.ToString().TrimEnd();
        }

        public static string FrameText()
        {
            var sb = new StringBuilder();
            foreach (TextStyle t in Last.Texts)
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "text ({0:0.000}, {1:0.000}) {2}", t.X, t.Y, t.Caption));
            foreach (Sprite s in Last.Sprites)
                sb.AppendLine($"sprite {s.File} at ({s.Position.X:0}, {s.Position.Y:0}) rotation {s.Rotation:0}");
            sb.Append($"rects {Last.Rects.Count}");
            return sb.ToString();
        }

        /// <summary>Saves the last frame as a 1280x720 PNG.</summary>
        public static void SaveScreen(string file)
        {
            using (var bmp = new Bitmap(1280, 720))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.FromArgb(90, 120, 90));
                foreach (Rect r in Last.Rects)
                    using (var b = new SolidBrush(r.Color))
                        g.FillRectangle(b, (r.X - r.Width / 2) * 1280, (r.Y - r.Height / 2) * 720, r.Width * 1280, r.Height * 720);
                foreach (Sprite s in Last.Sprites)
                {
                    GraphicsState st = g.Save();
                    g.TranslateTransform(s.Position.X, s.Position.Y);
                    g.RotateTransform(s.Rotation);
                    using (Image img = Image.FromFile(s.File))
                        g.DrawImage(img, -s.Size.Width / 2, -s.Size.Height / 2, s.Size.Width, s.Size.Height);
                    g.Restore(st);
                }
                foreach (TextStyle t in Last.Texts)
                    using (var font = new System.Drawing.Font(FontFamily.GenericSansSerif, System.Math.Max(6f, 28f * t.Scale)))
                    using (var b = new SolidBrush(t.Color))
                    {
                        float x = t.X * 1280;
                        SizeF size = g.MeasureString(t.Caption, font);
                        if (t.Justify == 1) x -= size.Width / 2;
                        if (t.Justify == 2) x = t.WrapEnd * 1280 - size.Width;
                        g.DrawString(t.Caption, font, b, x, t.Y * 720);
                    }
                bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
        }
    }
}
