using System.Drawing;
using GTA.Native;

namespace Quadcopter
{
    /// <summary>
    /// Screen drawing helpers over the game's text and rectangle natives. Positions are
    /// screen-relative (0 to 1).
    /// </summary>
    static class NativesExtended_UI
    {
        public static void DRAW_TEXT(float x, float y, float scale, int font, Color color, string text)
        {
            Function.Call(Hash.SET_TEXT_FONT, font);
            Function.Call(Hash.SET_TEXT_SCALE, scale, scale);
            Function.Call(Hash.SET_TEXT_COLOUR, color.R, color.G, color.B, color.A);
            Function.Call(Hash.BEGIN_TEXT_COMMAND_DISPLAY_TEXT, "STRING");
            Function.Call(Hash.ADD_TEXT_COMPONENT_SUBSTRING_PLAYER_NAME, text);
            Function.Call(Hash.END_TEXT_COMMAND_DISPLAY_TEXT, x, y, 0);
        }

        public static void DRAW_DOT(float x, float y, float radius, Color color)
        {
            // A square of 2 * radius; its width is divided by the aspect ratio so it stays square.
            float a_w = Function.Call<float>(Hash.GET_ASPECT_RATIO, false);
            Function.Call(Hash.DRAW_RECT, x, y, 2 * radius / a_w, 2 * radius, color.R, color.G, color.B, color.A);
        }
    }
}
