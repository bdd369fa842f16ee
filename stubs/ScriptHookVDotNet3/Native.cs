// Stand-in for the script hook's GTA.Native: the natives this project calls, each with its effect on the stand-in world or frame.
using System;
using System.Drawing;
using GTA.Math;

namespace GTA.Native
{
    public enum Hash
    {
        SET_OBJECT_PHYSICS_PARAMS, SET_ENTITY_COLLISION, SET_ENTITY_DYNAMIC, SET_ENTITY_QUATERNION,
        APPLY_FORCE_TO_ENTITY_CENTER_OF_MASS, APPLY_FORCE_TO_ENTITY, LOCK_MINIMAP_ANGLE, UNLOCK_MINIMAP_ANGLE, HIDE_HUD_AND_RADAR_THIS_FRAME,
        GET_ASPECT_RATIO, GET_HUD_SCREEN_POSITION_FROM_WORLD_POSITION, DRAW_RECT,
        SET_TEXT_FONT, SET_TEXT_SCALE, SET_TEXT_COLOUR, SET_TEXT_CENTRE, SET_TEXT_RIGHT_JUSTIFY, SET_TEXT_WRAP, SET_TEXT_OUTLINE,
        BEGIN_TEXT_COMMAND_DISPLAY_TEXT, ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, END_TEXT_COMMAND_DISPLAY_TEXT
    }

    public class InputArgument
    {
        internal readonly object Value;
        InputArgument(object value) { Value = value; }

        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument(value);
        public static implicit operator InputArgument(uint value) => new InputArgument((int)value);
        public static implicit operator InputArgument(byte value) => new InputArgument((int)value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(double value) => new InputArgument((float)value);
        public static implicit operator InputArgument(string value) => new InputArgument(value);
        public static implicit operator InputArgument(Entity value) => new InputArgument(value);
        public static unsafe implicit operator InputArgument(float* value) => new InputArgument((IntPtr)value);

        internal float F => Convert.ToSingle(Value);
        internal int I => Convert.ToInt32(Value);
        internal bool B => Convert.ToBoolean(Value);
    }

    public static class Function
    {
        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            Invoke(hash, arguments);
        }

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            return (T)Invoke(hash, arguments);
        }

        static unsafe object Invoke(Hash hash, InputArgument[] a)
        {
            Entity e = a.Length > 0 ? a[0].Value as Entity : null;
            StandIn.TextStyle text = StandIn.text;
            switch (hash)
            {
                case Hash.SET_OBJECT_PHYSICS_PARAMS:
                    e.hasPhysics = true;
                    e.mass = a[1].F;
                    e.gravityScale = a[2].F;
                    return null;
                case Hash.SET_ENTITY_COLLISION:
                    e.IsCollisionEnabled = a[1].B;
                    return null;
                case Hash.SET_ENTITY_DYNAMIC:
                    e.dynamic = a[1].B;
                    if (!e.dynamic)
                        e.velocity = e.angularVelocity = Vector3.Zero;
                    return null;
                case Hash.SET_ENTITY_QUATERNION:
                    e.Quaternion = new Quaternion(a[1].F, a[2].F, a[3].F, a[4].F);
                    return null;
                case Hash.APPLY_FORCE_TO_ENTITY_CENTER_OF_MASS:
                    // (entity, forceType, x, y, z, p5, isDirectionRel, isMassRel, p8)
                    Vector3 force = new Vector3(a[2].F, a[3].F, a[4].F);
                    if (a[6].B)
                        force = e.Quaternion * force;
                    StandIn.Push(e, a[1].I, a[7].B ? force : force / e.mass, Vector3.Zero);
                    return null;
                case Hash.APPLY_FORCE_TO_ENTITY:
                    // (entity, forceType, force xyz, offset xyz, bone, isDirectionRel, ignoreUpVec, isForceRel, p12, local frame)
                    Vector3 f = new Vector3(a[2].F, a[3].F, a[4].F);
                    // Only the force type, force, offset and the flags at positions 11 and 13 are
                    // read. The bone index and the other flags are ignored, while the game applies
                    // the force at the given bone and honours those flags.
                    Vector3 offset = new Vector3(a[5].F, a[6].F, a[7].F);
                    Vector3 torque = Vector3.Cross(offset, f);
                    if (a[13].B)
                    {
                        f = e.Quaternion * f;
                        torque = e.Quaternion * torque;
                    }
                    float scale = a[11].B ? 1 : 1 / e.mass;
                    StandIn.Push(e, a[1].I, f * scale, torque * scale);
                    return null;
                case Hash.LOCK_MINIMAP_ANGLE:
                    StandIn.MinimapAngle = a[0].I;
                    return null;
                case Hash.UNLOCK_MINIMAP_ANGLE:
                    StandIn.MinimapAngle = null;
                    return null;
                case Hash.HIDE_HUD_AND_RADAR_THIS_FRAME:
                    StandIn.Current.HudHidden = true;
                    return null;
                case Hash.GET_ASPECT_RATIO:
                    // This stub always returns 16:9, where the game reports the real screen's
                    // ratio. Project's 16f / 9f and SaveScreen's 1280x720 use the same ratio.
                    return 16f / 9f;
                case Hash.GET_HUD_SCREEN_POSITION_FROM_WORLD_POSITION:
                    PointF p;
                    bool offScreen = !StandIn.Project(new Vector3(a[0].F, a[1].F, a[2].F), out p);
                    *(float*)(IntPtr)a[3].Value = p.X;
                    *(float*)(IntPtr)a[4].Value = p.Y;
                    return offScreen;
                case Hash.DRAW_RECT:
                    StandIn.Current.Rects.Add(new StandIn.Rect(a[0].F, a[1].F, a[2].F, a[3].F, Color.FromArgb(a[7].I, a[4].I, a[5].I, a[6].I)));
                    return null;
                case Hash.SET_TEXT_FONT:
                    text.Font = a[0].I;
                    return null;
                case Hash.SET_TEXT_SCALE:
                    text.Scale = a[1].F;
                    return null;
                case Hash.SET_TEXT_COLOUR:
                    text.Color = Color.FromArgb(a[3].I, a[0].I, a[1].I, a[2].I);
                    return null;
                case Hash.SET_TEXT_CENTRE:
                    text.Justify = a[0].B ? 1 : 0;
                    return null;
                case Hash.SET_TEXT_RIGHT_JUSTIFY:
                    text.Justify = a[0].B ? 2 : 0;
                    return null;
                case Hash.SET_TEXT_WRAP:
                    // Only the wrap end is kept; the wrap start, which the game also uses, is
                    // dropped.
                    text.WrapEnd = a[1].F;
                    return null;
                case Hash.SET_TEXT_OUTLINE:
                    // This stub ignores the call, so no outline is recorded or drawn, where the
                    // game outlines the next text.
                    return null;
                case Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT:
                    text.Caption = "";
                    return null;
                case Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME:
                    text.Caption += (string)a[0].Value;
                    return null;
                case Hash.END_TEXT_COMMAND_DISPLAY_TEXT:
                    text.X = a[0].F;
                    text.Y = a[1].F;
                    StandIn.Current.Texts.Add(text);
                    StandIn.text = new StandIn.TextStyle();
                    return null;
            }
            // Only the natives handled above do anything here; any other hash throws
            // NotImplementedException, whereas the script hook would pass it on to the game.
            throw new NotImplementedException("The stand-in has no native " + hash);
        }
    }
}
