using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GTA;
using GTA.Math;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quadcopter.Tests
{
    /// <summary>
    /// Each test starts in a new stand-in world with the mod's script loaded, default settings and
    /// no settings file, in the game folder (the test output folder).
    /// </summary>
    public abstract class HostTest
    {
        protected const string SettingsFile = "scripts/Quadcopter/settings.xml";

        protected HostTest()
        {
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            File.Delete(SettingsFile);
            GameSettings defaults = new GameSettings();
            foreach (FieldInfo field in typeof(GameSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
                field.SetValue(GameSettings.Get, field.GetValue(defaults));
            StandIn.Reset();
            StandIn.Load(typeof(Main).Assembly);
        }

        protected static GameSettings Settings => GameSettings.Get;

        protected static Entity Collider => StandIn.Entities.FirstOrDefault(e => e.Model.Name == "prop_cs_phone_01");

        /// <summary>
        /// The drone's own rotation: the collider's without its -90° turn about Z.
        /// </summary>
        protected static Quaternion DroneRotation => Collider.Quaternion * Quaternion.RotationAxis(Vector3.UnitZ, (float)Math.PI / 2);

        /// <summary>
        /// Presses each key as the host's `key` command does, then runs one more frame so that the
        /// menu sees the key released before the next press.
        /// </summary>
        protected static void Press(params Keys[] keys)
        {
            foreach (Keys key in keys)
            {
                StandIn.KeyDown(key);
                StandIn.RunFrame();
                StandIn.KeyUp(key);
                StandIn.RunFrame();
            }
        }

        protected static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
                StandIn.RunFrame();
        }

        protected static bool Drawn(string caption) => StandIn.Last.Texts.Any(t => t.Caption == caption);

        /// <summary>
        /// Equal rotations within about half a degree (q and -q are the same rotation).
        /// </summary>
        protected static void AssertRotation(Quaternion expected, Quaternion actual)
        {
            float dot = expected.X * actual.X + expected.Y * actual.Y + expected.Z * actual.Z + expected.W * actual.W;
            Assert.True(Math.Abs(dot) > 0.99999f, $"expected {expected}, got {actual}");
        }
    }
}
