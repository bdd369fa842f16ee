// Stand-in for the script hook's GTA.UI: texts, sprites and notifications drawn into the stand-in frame.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using GTA.Math;

namespace GTA.UI
{
    public enum Font { ChaletLondon = 0, HouseScript = 1, Monospace = 2, ChaletComprimeCologne = 4, Pricedown = 7 }

    public enum Alignment { Center = 0, Left = 1, Right = 2 }

    public static class Screen
    {
        public static int Width => 1280;
        public static int Height => 720;

        /// <summary>Pixels through the rendering camera; PointF.Empty when off screen.</summary>
        public static PointF WorldToScreen(Vector3 position)
        {
            PointF p;
            if (!StandIn.Project(position, out p))
                return PointF.Empty;
            return new PointF(p.X * Width, p.Y * Height);
        }
    }

    public static class Notification
    {
        /// <summary>
        /// Returns nothing and ignores blinking here, while the script hook's version passes
        /// blinking on to the game and returns the notification's handle.
        /// </summary>
        public static void Show(string message, bool blinking = false)
        {
            StandIn.Notifications.Add(message);
            Console.WriteLine("notification: " + message);
        }
    }

    public class TextElement
    {
        readonly PointF position;
        readonly float scale;
        readonly Color color;
        readonly Font font;
        readonly Alignment alignment;

        public string Caption { get; set; }
        public bool Enabled { get; set; } = true;

        public TextElement(string caption, PointF position, float scale, Color color, Font font, Alignment alignment = Alignment.Left)
        {
            Caption = caption;
            this.position = position;
            this.scale = scale;
            this.color = color;
            this.font = font;
            this.alignment = alignment;
        }

        public TextElement(string caption, PointF position, float scale, Color color, Font font, Alignment alignment, bool shadow, bool outline, float wrapWidth)
            : this(caption, position, scale, color, font, alignment) { }

        public void Draw()
        {
            if (!Enabled)
                return;
            StandIn.Current.Texts.Add(new StandIn.TextStyle
            {
                Caption = Caption, X = position.X / Screen.Width, Y = position.Y / Screen.Height, Scale = scale,
                Color = color, Font = (int)font, Justify = alignment == Alignment.Center ? 1 : alignment == Alignment.Right ? 2 : 0
            });
        }
    }

    public class CustomSprite
    {
        static readonly HashSet<string> reported = new HashSet<string>();
        readonly string filename;
        readonly SizeF size;
        readonly Color color;

        public PointF Position { get; set; }
        public float Rotation { get; set; }

        public CustomSprite(string filename, SizeF size, PointF position, Color color)
        {
            this.filename = filename;
            this.size = size;
            this.color = color;
            Position = position;
        }

        public void Draw()
        {
            if (!File.Exists(filename))
            {
                if (reported.Add(filename))
                    Console.WriteLine("CustomSprite: no file " + filename);
                return;
            }
            StandIn.Current.Sprites.Add(new StandIn.Sprite { File = filename, Position = Position, Size = size, Rotation = Rotation, Color = color });
        }
    }
}
