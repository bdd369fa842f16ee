/*
 * Draws a gamepad diagnostic panel. For roll, pitch, yaw and throttle, a pair of bars shows the
 * raw stick reading and the stick value the flight axes read from GamePad, with deadband and
 * centre markers taken from GameSettings. Below these, one bar per button fills while that button
 * is pressed. The panel is a 13-row grid: each axis takes two rows (raw above, processed below)
 * and rows 8-12 hold the buttons. Everything is rebuilt from GamePad and GameSettings on each Draw
 * call, so the class keeps no state beyond its GamePad reference.
 */
using GTA.Native;
using GTA.UI;
using System.Drawing;

namespace Quadcopter
{
	class GamepadAxis
	{
		/// <summary>
		/// Indexes both the colour table and the value arrays; eB is the single slot shared by
		/// every button row.
		/// </summary>
		private enum eRPYTB
		{
			eR,
			eP,
			eY,
			eT,
			eB
		};

		public bool IsVisible { get; set; }

		private GamePad gamepad;

		public GamepadAxis(GamePad gamepad)
		{
			this.gamepad = gamepad;
		}

		public void Draw()
		{
			Color linecolor = Color.FromArgb(200, 200, 200, 200);
			// Colours follow eRPYTB order: roll red, pitch green, yaw magenta, throttle yellow,
			// buttons orange.
			Color[] txtcolors = { Color.FromArgb(200, 255, 0, 0), Color.FromArgb(200, 0, 255, 0), Color.FromArgb(200, 255, 0, 255), Color.FromArgb(200, 255, 255, 0), Color.FromArgb(200, 255, 165, 0) };
			Color bggraphbgrcolor = Color.FromArgb(80, 0, 0, 0);
			Color bggraphlmcolor = Color.FromArgb(120, 0, 0, 0);
			Color bggraphfgrcolor = Color.FromArgb(255, 0, 0, 0);
			Color bggraphrlmcolor = Color.FromArgb(80, 255, 255, 255);

			float graphsize_w = 0.6f;
			float graphsize_h = 0.5f;
			float linesize = 0.01f;
			float graphpos_x = 0.5f;
			float graphpos_y = 0.4f;
			int fontNum = 0;
			float txtSizeGlobal = graphsize_w * 0.8f;
			float valheight = 0.005f;
			// Rows are graphsize_h / numRows tall. The expression (r - numRows / 2f + 0.5f) used
			// below equals r - 6, so row r is centred at graphpos_y + (r - 6) row heights; row 0
			// sits at the top and row 12 at the bottom.
			int numRows = 13;

			float a_w = GTA.Native.Function.Call<float>(Hash.GET_ASPECT_RATIO, false);

			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x, graphpos_y - 0.5f * (graphsize_h + linesize), (graphsize_w + 2 * linesize) / a_w, linesize, bggraphlmcolor.R, bggraphlmcolor.G, bggraphlmcolor.B, bggraphlmcolor.A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x, graphpos_y + 0.5f * (graphsize_h + linesize), (graphsize_w + 2 * linesize) / a_w, linesize, bggraphlmcolor.R, bggraphlmcolor.G, bggraphlmcolor.B, bggraphlmcolor.A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x - 0.5f * (graphsize_w + linesize) / a_w, graphpos_y, linesize / a_w, graphsize_h, bggraphlmcolor.R, bggraphlmcolor.G, bggraphlmcolor.B, bggraphlmcolor.A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x + 0.5f * (graphsize_w + linesize) / a_w, graphpos_y, linesize / a_w, graphsize_h, bggraphlmcolor.R, bggraphlmcolor.G, bggraphlmcolor.B, bggraphlmcolor.A);

			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x, graphpos_y, graphsize_w / a_w, graphsize_h, bggraphbgrcolor.R, bggraphbgrcolor.G, bggraphbgrcolor.B, bggraphbgrcolor.A);

			// The left edge of the content area, one line width inside the border.
			float contentLeftX = graphpos_x - (graphsize_w * 0.5f - linesize) / a_w;
			float valsize_w = 0.08f / a_w;
			// Width of every bar track: the panel width, less four line widths, less valsize_w on
			// each side, in screen-width units.
			float valwidth = (graphsize_w - linesize * 4) / a_w - valsize_w * 2;

			// Axis labels use 2k + 0.5 in place of a row index, which places each name between its
			// raw row and its processed row; button labels use their row index directly.
			// Subtracting 0.04 of the text size lifts the text so it centres on that height.
			NativesExtended_UI.DRAW_TEXT(contentLeftX, graphpos_y + ((0 + 0.5f - numRows / 2f) + 0.5f) * graphsize_h / numRows - txtSizeGlobal * 0.04f, txtSizeGlobal, fontNum, txtcolors[(int)eRPYTB.eR], "ROLL");
			NativesExtended_UI.DRAW_TEXT(contentLeftX, graphpos_y + ((2 + 0.5f - numRows / 2f) + 0.5f) * graphsize_h / numRows - txtSizeGlobal * 0.04f, txtSizeGlobal, fontNum, txtcolors[(int)eRPYTB.eP], "PITCH");
			NativesExtended_UI.DRAW_TEXT(contentLeftX, graphpos_y + ((4 + 0.5f - numRows / 2f) + 0.5f) * graphsize_h / numRows - txtSizeGlobal * 0.04f, txtSizeGlobal, fontNum, txtcolors[(int)eRPYTB.eY], "YAW");
			NativesExtended_UI.DRAW_TEXT(contentLeftX, graphpos_y + ((6 + 0.5f - numRows / 2f) + 0.5f) * graphsize_h / numRows - txtSizeGlobal * 0.04f, txtSizeGlobal, fontNum, txtcolors[(int)eRPYTB.eT], "THROTTLE");
			NativesExtended_UI.DRAW_TEXT(contentLeftX, graphpos_y + ((8 + 0.0f - numRows / 2f) + 0.5f) * graphsize_h / numRows - txtSizeGlobal * 0.04f, txtSizeGlobal, fontNum, txtcolors[(int)eRPYTB.eB], "FIRE");
			NativesExtended_UI.DRAW_TEXT(contentLeftX, graphpos_y + ((9 + 0.0f - numRows / 2f) + 0.5f) * graphsize_h / numRows - txtSizeGlobal * 0.04f, txtSizeGlobal, fontNum, txtcolors[(int)eRPYTB.eB], "UNSTUCK");
			NativesExtended_UI.DRAW_TEXT(contentLeftX, graphpos_y + ((10 + 0.0f - numRows / 2f) + 0.5f) * graphsize_h / numRows - txtSizeGlobal * 0.04f, txtSizeGlobal, fontNum, txtcolors[(int)eRPYTB.eB], "FLIP");
			NativesExtended_UI.DRAW_TEXT(contentLeftX, graphpos_y + ((11 + 0.0f - numRows / 2f) + 0.5f) * graphsize_h / numRows - txtSizeGlobal * 0.04f, txtSizeGlobal, fontNum, txtcolors[(int)eRPYTB.eB], "CAM");
			NativesExtended_UI.DRAW_TEXT(contentLeftX, graphpos_y + ((12 + 0.0f - numRows / 2f) + 0.5f) * graphsize_h / numRows - txtSizeGlobal * 0.04f, txtSizeGlobal, fontNum, txtcolors[(int)eRPYTB.eB], "ARM");

			// Dark tracks for rows 0-9; the button loop at the end draws rows 8-12 itself.
			for (int i = 0; i < numRows - 3; i++)
			{
				GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w, graphpos_y + (i - numRows / 2f + 0.5f) * graphsize_h / numRows, valwidth, valheight, bggraphfgrcolor.R, bggraphfgrcolor.G, bggraphfgrcolor.B, bggraphfgrcolor.A);
			}

			// Raw stick readings in -1..1 shifted to 0..1 so they act as a fill fraction: -1 gives
			// 0, 0 gives 0.5, 1 gives 1.
			float[] RPYTBvalue = new float[5];
			RPYTBvalue[(int)eRPYTB.eR] = (gamepad.RawStickLeft_X + 1) / 2;
			RPYTBvalue[(int)eRPYTB.eP] = (gamepad.RawStickLeft_Y + 1) / 2;
			RPYTBvalue[(int)eRPYTB.eY] = (gamepad.RawStickRight_X + 1) / 2;
			RPYTBvalue[(int)eRPYTB.eT] = (gamepad.RawStickRight_Y + 1) / 2;
			RPYTBvalue[(int)eRPYTB.eB] = 0;

			// The processed rows read the stick properties CurvePlot feeds into the rate curves
			// (roll from StickRight_X, pitch from StickRight_Y, yaw from StickLeft_X), plus
			// StickLeft_Y for throttle.
			float[] CRPYTBvalue = new float[5];
			CRPYTBvalue[(int)eRPYTB.eR] = (gamepad.StickRight_X + 1) / 2;
			CRPYTBvalue[(int)eRPYTB.eP] = (gamepad.StickRight_Y + 1) / 2;
			CRPYTBvalue[(int)eRPYTB.eY] = (gamepad.StickLeft_X + 1) / 2;
			CRPYTBvalue[(int)eRPYTB.eT] = (gamepad.StickLeft_Y + 1) / 2;
			CRPYTBvalue[(int)eRPYTB.eB] = 0;

			// A bar of width valwidth * v, centred valwidth * (v - 1) / 2 from the track centre,
			// always has its left end at the track's left end, so it grows to the right; v = 0.5
			// (stick centred) fills half the track. The row offsets +2, +4, +6 and +8 resolve to
			// rows 1, 3, 5 and 7.
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * (CRPYTBvalue[(int)eRPYTB.eR] - 1) / 2, graphpos_y + ( + 2 - numRows / 2f - 1f + 0.5f) * graphsize_h / numRows, valwidth * CRPYTBvalue[(int)eRPYTB.eR], valheight, txtcolors[(int)eRPYTB.eR].R, txtcolors[(int)eRPYTB.eR].G, txtcolors[(int)eRPYTB.eR].B, txtcolors[(int)eRPYTB.eR].A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * (CRPYTBvalue[(int)eRPYTB.eP] - 1) / 2, graphpos_y + ( + 4 - numRows / 2f - 1f + 0.5f) * graphsize_h / numRows, valwidth * CRPYTBvalue[(int)eRPYTB.eP], valheight, txtcolors[(int)eRPYTB.eP].R, txtcolors[(int)eRPYTB.eP].G, txtcolors[(int)eRPYTB.eP].B, txtcolors[(int)eRPYTB.eP].A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * (CRPYTBvalue[(int)eRPYTB.eY] - 1) / 2, graphpos_y + ( + 6 - numRows / 2f - 1f + 0.5f) * graphsize_h / numRows, valwidth * CRPYTBvalue[(int)eRPYTB.eY], valheight, txtcolors[(int)eRPYTB.eY].R, txtcolors[(int)eRPYTB.eY].G, txtcolors[(int)eRPYTB.eY].B, txtcolors[(int)eRPYTB.eY].A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * (CRPYTBvalue[(int)eRPYTB.eT] - 1) / 2, graphpos_y + ( + 8 - numRows / 2f - 1f + 0.5f) * graphsize_h / numRows, valwidth * CRPYTBvalue[(int)eRPYTB.eT], valheight, txtcolors[(int)eRPYTB.eT].R, txtcolors[(int)eRPYTB.eT].G, txtcolors[(int)eRPYTB.eT].B, txtcolors[(int)eRPYTB.eT].A);

			// Raw bars land one row higher, on rows 0, 2, 4 and 6.
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * (RPYTBvalue[(int)eRPYTB.eR] - 1) / 2, graphpos_y + ( + 1 - numRows / 2f - 1f + 0.5f) * graphsize_h / numRows, valwidth * RPYTBvalue[(int)eRPYTB.eR], valheight, txtcolors[(int)eRPYTB.eR].R, txtcolors[(int)eRPYTB.eR].G, txtcolors[(int)eRPYTB.eR].B, txtcolors[(int)eRPYTB.eR].A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * (RPYTBvalue[(int)eRPYTB.eP] - 1) / 2, graphpos_y + ( + 3 - numRows / 2f - 1f + 0.5f) * graphsize_h / numRows, valwidth * RPYTBvalue[(int)eRPYTB.eP], valheight, txtcolors[(int)eRPYTB.eP].R, txtcolors[(int)eRPYTB.eP].G, txtcolors[(int)eRPYTB.eP].B, txtcolors[(int)eRPYTB.eP].A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * (RPYTBvalue[(int)eRPYTB.eY] - 1) / 2, graphpos_y + ( + 5 - numRows / 2f - 1f + 0.5f) * graphsize_h / numRows, valwidth * RPYTBvalue[(int)eRPYTB.eY], valheight, txtcolors[(int)eRPYTB.eY].R, txtcolors[(int)eRPYTB.eY].G, txtcolors[(int)eRPYTB.eY].B, txtcolors[(int)eRPYTB.eY].A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * (RPYTBvalue[(int)eRPYTB.eT] - 1) / 2, graphpos_y + ( + 7 - numRows / 2f - 1f + 0.5f) * graphsize_h / numRows, valwidth * RPYTBvalue[(int)eRPYTB.eT], valheight, txtcolors[(int)eRPYTB.eT].R, txtcolors[(int)eRPYTB.eT].G, txtcolors[(int)eRPYTB.eT].B, txtcolors[(int)eRPYTB.eT].A);

			// Settings are stored in thousandths of stick travel, so a stored 50 becomes a
			// deadband of 0.05. Throttle has a centre but no deadband.
			float[] deadbands = { GameSettings.Get.gamepadRollDeadband / 1000f,
							GameSettings.Get.gamepadPitchDeadband / 1000f,
							GameSettings.Get.gamepadYawDeadband / 1000f };
			float throttleCenter = GameSettings.Get.gamepadThrottleCenter / 1000f;
			float[] centers = { GameSettings.Get.gamepadRollCenter / 1000f,
							GameSettings.Get.gamepadPitchCenter / 1000f,
							GameSettings.Get.gamepadYawCenter / 1000f };
			// Index i follows eRPYTB order (roll, pitch, yaw) and draws on raw row 2i and
			// processed row 2i + 1.
			for (int i = 0; i < 3; i++)
			{
				float bandCenter, bandWidth;
				float min = centers[i] - deadbands[i];
				float max = centers[i] + deadbands[i];
				// A band that would run past -1 or +1 is clipped to the stick range: its centre
				// moves inward and its width shrinks, each by half the overshoot. E.g. centre -0.9
				// with deadband 0.2 gives min = -1.1, bandCenter = -0.85 and bandWidth = 0.15, so
				// the band covers -1..-0.7.
				if (min < -1)
				{
					bandCenter = centers[i] - (min + 1) / 2;
					bandWidth = deadbands[i] + (min + 1) / 2;
				}
				else if (max > 1)
				{
					bandCenter = centers[i] - (max - 1) / 2;
					bandWidth = deadbands[i] - (max - 1) / 2;
				}
				else
				{
					bandCenter = centers[i];
					bandWidth = deadbands[i];
				}

				// The band is drawn at bandCenter/2 relative to the bar centre, so a value in -1..1
				// maps across half the bar width on each side.
				GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * bandCenter / 2, graphpos_y + (i * 2 - numRows / 2f + 0.5f) * graphsize_h / numRows, valwidth * bandWidth, valheight * 6, bggraphrlmcolor.R, bggraphrlmcolor.G, bggraphrlmcolor.B, bggraphrlmcolor.A);
				// Thin tick at the configured centre on the raw row; dividing valheight by a_w
				// makes it as wide on screen as valheight is tall.
				GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * centers[i] / 2, graphpos_y + (i * 2 - numRows / 2f + 0.5f) * graphsize_h / numRows, valheight / a_w, valheight * 6, bggraphfgrcolor.R, bggraphfgrcolor.G, bggraphfgrcolor.B, bggraphfgrcolor.A);
				// Tick at the track middle on the processed row, which is where the bar ends for a
				// zero input.
				GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w, graphpos_y + (i * 2 + 1 - numRows / 2f + 0.5f) * graphsize_h / numRows, valheight / a_w, valheight * 6, bggraphfgrcolor.R, bggraphfgrcolor.G, bggraphfgrcolor.B, bggraphfgrcolor.A);
			}

			// Throttle gets the same two ticks on rows 6 and 7, without a deadband band.
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w + valwidth * throttleCenter / 2, graphpos_y + (6 - numRows / 2f + 0.5f) * graphsize_h / numRows, valheight / a_w, valheight * 6, bggraphfgrcolor.R, bggraphfgrcolor.G, bggraphfgrcolor.B, bggraphfgrcolor.A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w, graphpos_y + (7 - numRows / 2f + 0.5f) * graphsize_h / numRows, valheight / a_w, valheight * 6, bggraphfgrcolor.R, bggraphfgrcolor.G, bggraphfgrcolor.B, bggraphfgrcolor.A);

			// Buttons 0-4 of RawButtons map to rows 8-12 in label order (FIRE, UNSTUCK, FLIP, CAM,
			// ARM). A pressed button fills its whole track in the button colour; an unpressed one
			// leaves it dark.
			for (int i = 0; i < 5; i++)
			{
				if (gamepad.RawButtons[i])
				{
					GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w, graphpos_y + ((i + 8) - numRows / 2f + 0.5f) * graphsize_h / numRows, valwidth, valheight, txtcolors[(int)eRPYTB.eB].R, txtcolors[(int)eRPYTB.eB].G, txtcolors[(int)eRPYTB.eB].B, txtcolors[(int)eRPYTB.eB].A);
				}
				else
				{
					GTA.Native.Function.Call(Hash.DRAW_RECT, contentLeftX + valsize_w, graphpos_y + ((i + 8) - numRows / 2f + 0.5f) * graphsize_h / numRows, valwidth, valheight, bggraphfgrcolor.R, bggraphfgrcolor.G, bggraphfgrcolor.B, bggraphfgrcolor.A);
				}
			}
		}
	}
}
