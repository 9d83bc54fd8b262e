using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using GALDALOR.Instruments.AGauge;
using GALDALOR.Instruments.Common;
using Xunit;

// WinForms under Mono is not thread-safe: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AGauge.Tests
{
	/// <summary>
	/// Fixtures build a 200 x 200 gauge, so the centre is (100, 100) and one unit of radius is 100
	/// pixels.
	/// </summary>
	public class GaugeTests
	{
		// A 200 x 200 gauge: the centre is (100, 100) and one unit is 100 pixels.
		internal static GALDALOR.Instruments.AGauge.AGauge NewGauge()
		{
			var gauge = new GALDALOR.Instruments.AGauge.AGauge();
			gauge.Size = new Size(200, 200);
			return gauge;
		}

		internal static Bitmap Paint(Control control)
		{
			var bitmap = new Bitmap(control.Width, control.Height);
			control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
			return bitmap;
		}

		// The pixel at angle degrees clockwise from 12 o'clock, radius r units.
		internal static Point At(double degrees, double r)
		{
			double a = degrees * Math.PI / 180;
			return new Point((int)Math.Round(100 + 100 * r * Math.Sin(a)), (int)Math.Round(100 - 100 * r * Math.Cos(a)));
		}

		internal static Color Pixel(Bitmap bitmap, double degrees, double r)
		{
			Point p = At(degrees, r);
			return bitmap.GetPixel(p.X, p.Y);
		}

		internal static void Raise(Control control, string method, EventArgs e)
		{
			// The mouse and key handlers are protected on Control, so they are invoked through
			// reflection to feed events without a window.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		static MouseEventArgs Mouse(double degrees, int delta = 0)
		{
			Point p = At(degrees, 0.5);
			// A zero delta is a left-button press for dragging. A nonzero delta carries no button,
			// as a wheel event.
			return new MouseEventArgs(delta == 0 ? MouseButtons.Left : MouseButtons.None, 1, p.X, p.Y, delta);
		}

		static bool Near(Color color, Color expected)
		{
			// The total channel difference must stay under 60, which tolerates antialiased edges
			// but not a different colour.
			return Math.Abs(color.R - expected.R) + Math.Abs(color.G - expected.G) + Math.Abs(color.B - expected.B) < 60;
		}

		[Fact]
		public void NewGaugePaintsTheDefaultScaleTicksAndNeedleOnItsFirstPaint()
		{
			var gauge = NewGauge();
			var bitmap = Paint(gauge);
			AngularScale scale = gauge.Scales[0];
			// The clockwise sweep is 220 to 500 degrees, 280 in all, so each unit is 28 degrees
			// and value 5 lands at 360.
			Assert.Equal(new double[] { 220, 140, 0, 10 }, new double[] { scale.StartAngle, scale.StopAngle, scale.MinValue, scale.MaxValue });
			Assert.Equal(1, scale.Needles.Count);
			Assert.Equal(1, scale.Ticks.Count);
			Assert.True(Near(Pixel(bitmap, 220, 0.4), Color.Black), "the needle at 0 points to 220 degrees");
			Assert.True(Near(Pixel(bitmap, 360, 0.75), Color.Black), "a tick at 5");
			Assert.False(Near(Pixel(bitmap, 90, 0.4), Color.Black));
		}

		[Fact]
		public void ComposedGaugePaintsWhatWasSet()
		{
			var gauge = NewGauge();
			((System.ComponentModel.ISupportInitialize)gauge).BeginInit();
			gauge.BackColor = Color.White;
			gauge.BorderType = BevelTypeEnum.Solid;
			gauge.BorderColor = Color.Lime;
			gauge.BorderWidth = 4;
			var scale = new AngularScale();
			scale.StartAngle = 270;
			scale.StopAngle = 90;
			scale.Scale = 0.5f;
			gauge.Scales.Add(scale);
			var needle = new Needle();
			needle.BackColor = Color.Blue;
			needle.Style = NeedleStyle.Line;
			needle.Width = 0.3f;
			needle.Length = 1.6f;
			needle.Value = 5;
			scale.Needles.Add(needle);
			Annular band = scale.Annulars.Create();
			band.BackColor = Color.Red;
			gauge.Captions.Create().Text = "Caption";
			((System.ComponentModel.ISupportInitialize)gauge).EndInit();
			var bitmap = Paint(gauge);
			// Value 5 is at 270 + 18 * 5 = 360 degrees on the 180 degree sweep. Length 1.6 times
			// scale 0.5 reaches 0.8.
			Assert.True(Near(Pixel(bitmap, 0, 0.7), Color.Blue), "value 5 is at 0 degrees, the needle 0.8 long");
			Assert.True(Near(Pixel(bitmap, 0, 0.85), Color.White), "the scale is halved");
			Assert.True(Near(Pixel(bitmap, 315, 0.375), Color.Red), "the band at half its radii");
			Assert.True(Near(bitmap.GetPixel(100, 1), Color.Lime), "the border");
			Assert.False(Near(bitmap.GetPixel(3, 3), Color.White), "the background is round");

			scale.Position = new PointFF(0.5f, 0f);
			needle.Visible = false;
			bitmap = Paint(gauge);
			// Offset 0.5 moves the centre to (150, 100). The pixel 38 above it is the band at
			// radius 0.38.
			Assert.True(Near(bitmap.GetPixel(150, 62), Color.Red), "the band moved with the scale");
			Assert.True(Near(Pixel(bitmap, 0, 0.7), Color.White), "the needle is hidden");
		}

		[Fact]
		public void NeedleValueTurnsItAndClipAndSnapHold()
		{
			var gauge = NewGauge();
			AngularScale scale = gauge.Scales.Create();
			Needle needle = scale.Needles.Create();
			int changes = 0;
			needle.Change += delegate { changes++; };
			needle.Value = 2.5;
			var bitmap = Paint(gauge);
			Assert.True(Near(Pixel(bitmap, scale.GetPosition(2.5), 0.5), Color.Black));
			Assert.Equal(290, scale.GetPosition(2.5), 3);
			Assert.Equal(1, changes);

			needle.Value = 12;
			needle.Clip = true;
			Paint(gauge);
			// The value outside the range is clamped to MaxValue once the gauge paints.
			Assert.Equal(10, needle.Value);

			needle.SnapIncrement = 0.5;
			needle.Snap = true;
			needle.Value = 3.3;
			Assert.Equal(3.5, needle.Value, 9);
		}

		[Fact]
		public void DraggingMovesTheNearestMouseNeedleWithinTheScale()
		{
			var gauge = NewGauge();
			AngularScale scale = gauge.Scales.Create();
			Needle fixedNeedle = scale.Needles.Create();
			fixedNeedle.Value = 5;
			Needle needle = scale.Needles.Create();
			needle.MouseControl = true;
			Paint(gauge);
			int turns = 0, changes = 0;
			gauge.Turn += delegate { turns++; };
			gauge.Change += delegate { changes++; };

			Raise(gauge, "OnMouseDown", Mouse(0));
			Assert.Equal(5, needle.Value, 3);
			Raise(gauge, "OnMouseMove", Mouse(90));
			// A needle at 90 degrees is at 450, so (450 - 220) / 28. At 160 degrees the mouse is
			// past the stop angle, and the needle stays at 10.
			Assert.Equal(230 / 28.0, needle.Value, 3);
			Assert.Equal(1, turns);
			Raise(gauge, "OnMouseMove", Mouse(130));
			Raise(gauge, "OnMouseMove", Mouse(160));
			Assert.Equal(10, needle.Value, 3);
			Raise(gauge, "OnMouseUp", Mouse(160));
			Assert.Equal(10, needle.Value, 3);
			Assert.Equal(1, changes);
			// The needle at 5 lies under the click but is not mouse-controlled, so it stays put.
			Assert.Equal(5, fixedNeedle.Value);
		}

		[Fact]
		public void KeysStepTheKeyboardNeedleAlongTheArc()
		{
			var gauge = NewGauge();
			AngularScale scale = gauge.Scales.Create();
			Needle needle = scale.Needles.Create();
			needle.KeyboardInput = true;
			// A later scale with no needles must not lend its limits to this needle.
			gauge.Scales.Create().MaxValue = 50;
			Paint(gauge);
			int turns = 0;
			gauge.Turn += delegate { turns++; };
			double[] expected = { 10, 9, 9.1, 0, 1, 0.9, 0 };
			Keys[] keys = { Keys.End, Keys.PageDown, Keys.Up, Keys.Home, Keys.PageUp, Keys.Left, Keys.Home };
			for(int i = 0; i < keys.Length; i++)
			{
				Raise(gauge, "OnKeyDown", new KeyEventArgs(keys[i]));
				// End and Home jump to the limits. PageUp and PageDown step 1 and the arrows step
				// 0.1.
				Assert.Equal(expected[i], needle.Value, 6);
			}
			Raise(gauge, "OnKeyDown", new KeyEventArgs(Keys.Down));
			Assert.Equal(0, needle.Value, 3);
			Raise(gauge, "OnKeyDown", new KeyEventArgs(Keys.End));
			Raise(gauge, "OnKeyDown", new KeyEventArgs(Keys.PageUp));
			Assert.Equal(10, needle.Value, 3);
			// Turn is counted for all ten keys, including Down at 0 and PageUp at 10, where the
			// value stays clamped.
			Assert.Equal(10, turns);
		}

		[Fact]
		public void WheelMovesTheMouseNeedle()
		{
			var gauge = NewGauge();
			Needle needle = gauge.Scales.Create().Needles.Create();
			Paint(gauge);
			int turns = 0;
			gauge.Turn += delegate { turns++; };
			Raise(gauge, "OnMouseWheel", Mouse(0, 120));
			Assert.Equal(0, needle.Value);
			needle.MouseControl = true;
			Raise(gauge, "OnMouseWheel", Mouse(0, 120));
			Raise(gauge, "OnMouseWheel", Mouse(0, 240));
			// A delta of 120 is one unit, so 240 adds two more. The first wheel event raised no
			// Turn because the needle was not mouse-controlled then.
			Assert.Equal(3, needle.Value, 6);
			Assert.Equal(2, turns);
		}

		[Fact]
		public void ScaleMapsValuesAnglesAndPoints()
		{
			var gauge = NewGauge();
			AngularScale scale = gauge.Scales.Create();
			scale.Position = new PointFF(0.2f, 0f);
			scale.Scale = 0.5f;
			Paint(gauge);
			Assert.Equal(220 + 28 * 7.5, scale.GetPosition(7.5), 3);
			Assert.Equal(7.5, scale.GetValueFromAngle(430), 6);
			// Offset 0.2 puts the centre at (120, 100). Angles do not depend on Scale.
			Assert.Equal(90, scale.GetAngleFromPoint(new PointF(150, 100)), 3);
			Assert.Equal(45, scale.GetAngleFromPoint(new PointF(150, 70)), 3);

			scale.LogScale = true;
			scale.MinValue = 1;
			scale.MaxValue = 1000;
			// 1 to 1000 spans three decades of 280 / 3 degrees each, and 10 is one decade in.
			Assert.Equal(220 + 280 / 3.0, scale.GetPosition(10), 3);
			Assert.Equal(100, scale.GetValueFromAngle(220 + 2 * 280 / 3f), 3);

			scale.LogScale = false;
			scale.MinValue = 0;
			scale.MaxValue = 10;
			scale.Direction = RotationDirectionEnum.Counterclockwise;
			Assert.Equal(500, scale.GetPosition(0), 3);
			Assert.Equal(220, scale.GetPosition(10), 3);
			// The point is 50 pixels from (120, 100) at 300 degrees. Counterclockwise, 500 - 28v =
			// 300 gives v = 200 / 28.
			Assert.Equal(200 / 28.0, scale.GetValueFromPoint(new PointF(76.6987f, 75)), 3);
		}
	}
}
