/*
 * Plots the stick-to-rotation-rate curves for pitch, roll and yaw as dot series on a square
 * on-screen graph, with one larger live dot per axis at the current stick position. The
 * constructor fixes the stick inputs once. RefreshData fills in the deg/sec outputs from Rates and
 * sets the vertical scale, so it must run before Draw and again whenever the rates change. Draw
 * redraws the frame, labels and dots on each call, scaling dot heights by the largest full-stick
 * rate and horizontal sizes by the screen aspect ratio.
 */
using GTA.Native;
using System.Drawing;

namespace Quadcopter
{
	class CurvePlot
	{
		private GamePad gamepad;
		private float[] current;
		/// <summary>
		/// Samples per curve; with inputs spanning -1..1, the step between samples is 2 /
		/// NUM_POINTS = 1/60 stick units.
		/// </summary>
		private const int NUM_POINTS = 120;

		private int ePv, eRv, eYv;
		private int ePi, eRi, eYi;
		private float[,] val;
		/// <summary>
		/// Largest full-stick rate of the three axes, never below 0; Draw divides every dot height
		/// by it so that axis reaches the graph's top edge.
		/// </summary>
		private float max;
		private int maxPitch;
		private int maxRoll;
		private int maxYaw;
		private bool critical;
		private Rates rates;

		public bool IsVisible { get; set; }

		public CurvePlot(GamePad gamepad, Rates rates)
		{
			this.gamepad = gamepad;
			this.rates = rates;

			// Rows 0-2 hold deg/sec outputs and rows 3-5 the matching stick inputs in -1..1, so
			// row i and row i+3 form one axis; the first three row indices also pick the colour in
			// axisColors.
			val = new float[6, NUM_POINTS]; // pitch, roll, yaw, in % and deg/sec

			ePv = 0;
			eRv = 1;
			eYv = 2;

			ePi = 3;
			eRi = 4;
			eYi = 5;

			for (int i = 0; i < NUM_POINTS; i++)
			{
				// Inputs start at -1 and rise in steps of 1/60 to 1 - 1/60, so they never reach
				// +1. Roll and yaw are offset by a third and two thirds of a step (i = 0 gives -1,
				// -1 + 1/180 and -1 + 1/90), so the three series don't share the same x positions.
				val[ePi, i] = -1 + (i + 0.0f) * 2 / NUM_POINTS;
				val[eRi, i] = -1 + (i + 1f / 3) * 2 / NUM_POINTS;
				val[eYi, i] = -1 + (i + 2f / 3) * 2 / NUM_POINTS;
			}

			current = new float[6];
		}

		public void RefreshData()
		{
			for (int i = 0; i < NUM_POINTS; i++)
			{
				val[ePv, i] = rates.CalculateDegSecPitch(val[ePi, i]);
				val[eRv, i] = rates.CalculateDegSecRoll(val[eRi, i]);
				val[eYv, i] = rates.CalculateDegSecYaw(val[eYi, i]);
			}

			// Rates at full deflection supply the axis labels and the scale; e.g. full-stick rates
			// of 600, 650 and 400 give max = 650, so the roll curve touches the top edge and the
			// others stop lower.
			float mpitch = rates.CalculateDegSecPitch(1);
			float mroll = rates.CalculateDegSecRoll(1);
			float myaw = rates.CalculateDegSecYaw(1);

			max = 0;
			if (mpitch > max) max = mpitch;
			if (mroll > max) max = mroll;
			if (myaw > max) max = myaw;

			critical = max > 1200f;

			// The cast truncates toward zero, so 667.9 deg/sec is labelled 667.
			maxPitch = (int)mpitch;
			maxRoll = (int)mroll;
			maxYaw = (int)myaw;
		}

		public void Draw()
		{
			Color[] axisColors = { Color.FromArgb(200, 0, 255, 0), Color.FromArgb(200, 255, 0, 0), Color.FromArgb(200, 0, 0, 255) }; // y, x, z (pitch, roll, yaw)
			Color bgrcolor = Color.FromArgb(80, 0, 0, 0);
			Color bgcolor = Color.FromArgb(120, 0, 0, 0);

			float dotradius = 0.004f;
			float graphsize = 0.7f;
			float linesize = 0.01f;
			float graphpos_x = 0.6f;
			float graphpos_y = 0.4f;
			int fontNum = 0;
			float txtSizeGlobal = graphsize * 0.8f;

			// Every horizontal size and offset below is divided by the aspect ratio, because
			// DRAW_RECT takes fractions of screen width and height; this keeps the graph square.
			float a_w = GTA.Native.Function.Call<float>(Hash.GET_ASPECT_RATIO, false);

			// Four border bars, each linesize thick, sit just outside the graphsize square drawn
			// after them.
			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x, graphpos_y - 0.5f * (graphsize + linesize), (graphsize + 2 * linesize) / a_w, linesize, bgcolor.R, bgcolor.G, bgcolor.B, bgcolor.A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x, graphpos_y + 0.5f * (graphsize + linesize), (graphsize + 2 * linesize) / a_w, linesize, bgcolor.R, bgcolor.G, bgcolor.B, bgcolor.A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x - 0.5f * (graphsize + linesize) / a_w, graphpos_y, linesize / a_w, graphsize, bgcolor.R, bgcolor.G, bgcolor.B, bgcolor.A);
			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x + 0.5f * (graphsize + linesize) / a_w, graphpos_y, linesize / a_w, graphsize, bgcolor.R, bgcolor.G, bgcolor.B, bgcolor.A);

			GTA.Native.Function.Call(Hash.DRAW_RECT, graphpos_x, graphpos_y, graphsize / a_w, graphsize, bgrcolor.R, bgrcolor.G, bgrcolor.B, bgrcolor.A);

			// Labels start one line width inside the top-left corner, values follow at a fixed gap
			// to the right, and each row steps down by 0.06 of the text size.
			float posText_X = graphpos_x + (linesize - 0.5f * graphsize) / a_w;
			float posValue_X = posText_X + txtSizeGlobal * 0.24f / a_w;

			float posText_Y = graphpos_y + (linesize - 0.5f * graphsize);

			NativesExtended_UI.DRAW_TEXT(posText_X, posText_Y, txtSizeGlobal, fontNum, axisColors[ePv], "PITCH");
			NativesExtended_UI.DRAW_TEXT(posValue_X, posText_Y, txtSizeGlobal, fontNum, axisColors[ePv], "" + maxPitch);

			posText_Y += txtSizeGlobal * 0.06f;
			NativesExtended_UI.DRAW_TEXT(posText_X, posText_Y, txtSizeGlobal, fontNum, axisColors[eRv], "ROLL");
			NativesExtended_UI.DRAW_TEXT(posValue_X, posText_Y, txtSizeGlobal, fontNum, axisColors[eRv], "" + maxRoll);

			posText_Y += txtSizeGlobal * 0.06f;
			NativesExtended_UI.DRAW_TEXT(posText_X, posText_Y, txtSizeGlobal, fontNum, axisColors[eYv], "YAW");
			NativesExtended_UI.DRAW_TEXT(posValue_X, posText_Y, txtSizeGlobal, fontNum, axisColors[eYv], "" + maxYaw);

			for (int i = 0; i < NUM_POINTS; i++)
			{
				// x maps input -1..1 onto the left..right edge; y is subtracted because screen y
				// grows downward, so positive rates plot above the centre line.
				NativesExtended_UI.DRAW_DOT(graphpos_x + 0.5f * graphsize * val[ePi, i] / a_w, graphpos_y - 0.5f * graphsize * val[ePv, i] / max, dotradius, axisColors[ePv]);
				NativesExtended_UI.DRAW_DOT(graphpos_x + 0.5f * graphsize * val[eRi, i] / a_w, graphpos_y - 0.5f * graphsize * val[eRv, i] / max, dotradius, axisColors[eRv]);
				NativesExtended_UI.DRAW_DOT(graphpos_x + 0.5f * graphsize * val[eYi, i] / a_w, graphpos_y - 0.5f * graphsize * val[eYv, i] / max, dotradius, axisColors[eYv]);
			}
			// The live dot takes the sticks as GamePad gives them to flight, already inverted, so it
			// sits on the curve the drone actually follows.
			current[ePi] = gamepad.StickRight_Y;
			current[eRi] = gamepad.StickRight_X;
			current[eYi] = gamepad.StickLeft_X;

			current[ePv] = rates.CalculateDegSecPitch(current[ePi]);
			current[eRv] = rates.CalculateDegSecRoll(current[eRi]);
			current[eYv] = rates.CalculateDegSecYaw(current[eYi]);

			// Three times the curve dot radius, so the live point stands out on its own curve.
			NativesExtended_UI.DRAW_DOT(graphpos_x + 0.5f * graphsize * current[ePi] / a_w, graphpos_y - 0.5f * graphsize * current[ePv] / max, dotradius * 3, axisColors[ePv]);
			NativesExtended_UI.DRAW_DOT(graphpos_x + 0.5f * graphsize * current[eRi] / a_w, graphpos_y - 0.5f * graphsize * current[eRv] / max, dotradius * 3, axisColors[eRv]);
			NativesExtended_UI.DRAW_DOT(graphpos_x + 0.5f * graphsize * current[eYi] / a_w, graphpos_y - 0.5f * graphsize * current[eYv] / max, dotradius * 3, axisColors[eYv]);
		}
	}
}
