/*
 * Checks that a gauge written with SaveXML and read back with LoadXML keeps its captions, scales,
 * needles, ticks and annulars. Describe flattens those objects into one string so two gauges can
 * be compared in a single assertion. The round-trip test also compares sampled pixels from
 * GaugeTests.Paint. The other tests cover partial files, a wrong root element, culture-invariant
 * numbers and the omission of default values.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using GALDALOR.Instruments.AGauge;
using GALDALOR.Instruments.Common;
using Xunit;

namespace AGauge.Tests
{
	public class XmlTests
	{
		/// <summary>
		/// Returns a new temp file path that is filled with text when text is given and left as
		/// GetTempFileName created it otherwise.
		/// </summary>
		static string TempFile(string text = null)
		{
			string path = Path.GetTempFileName();
			if(text != null)
				File.WriteAllText(path, text);
			return path;
		}

		/// <summary>
		/// Writes one pipe-terminated record per caption, scale, needle, tick and annular in
		/// collection order, so the strings match only when the values and the order both match.
		/// </summary>
		static string Describe(GALDALOR.Instruments.AGauge.AGauge gauge)
		{
			var text = new System.Text.StringBuilder();
			foreach(Caption c in gauge.Captions)
				text.AppendFormat("{0} {1} {2} {3} {4} {5}|", c.Name, c.Text, c.Position.X, c.Position.Y, c.ForeColor, c.FontSize);
			foreach(AngularScale s in gauge.Scales)
			{
				text.AppendFormat("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}|", s.Name, s.StartAngle, s.StopAngle, s.MinValue, s.MaxValue,
					s.LogScale, s.Direction, s.Position.X, s.Position.Y, s.Scale, s.Visible);
				foreach(Needle n in s.Needles)
					text.AppendFormat("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9}|", n.Value, n.Style, n.Length, n.Width, n.Tail, n.BackColor, n.Clip, n.MouseControl, n.SnapIncrement, n.Visible);
				foreach(AngularTick t in s.Ticks)
					text.AppendFormat("{0} {1} {2} {3} {4}|", t.Interval, t.Radius, t.Length, t.Width, t.ForeColor);
				foreach(Annular a in s.Annulars)
					text.AppendFormat("{0} {1} {2} {3} {4}|", a.StartValue, a.StopValue, a.InnerRadius, a.OuterRadius, a.BackColor);
			}
			return text.ToString();
		}

		[Fact]
		public void SavedGaugeLoadsIntoANewGaugeTheSame()
		{
			var gauge = GaugeTests.NewGauge();
			AngularScale log = gauge.Scales.Create();
			log.LogScale = true;
			log.MinValue = 1;
			log.MaxValue = 1000;
			Needle needle = log.Needles.Create();
			needle.Style = NeedleStyle.CircleEnd;
			needle.Value = 42.5;
			needle.BackColor = Color.FromArgb(200, 10, 20, 30);
			log.Ticks.Create().Interval = 100;
			AngularScale ccw = gauge.Scales.Create();
			ccw.Direction = RotationDirectionEnum.Counterclockwise;
			ccw.MinValue = -5;
			ccw.StartAngle = 200;
			ccw.Position = new PointFF(0.25f, -0.1f);
			ccw.Scale = 0.6f;
			needle = ccw.Needles.Create();
			needle.Style = NeedleStyle.Line;
			needle.Value = -3.3;
			needle.Length = 0.9f;
			needle.Tail = 0.1f;
			needle.Clip = true;
			needle.MouseControl = true;
			ccw.Needles.Create().Visible = false;
			Annular band = ccw.Annulars.Create();
			band.StartValue = -2;
			band.InnerRadius = 0.5f;
			band.BackColor = Color.Orange;
			AngularTick tick = ccw.Ticks.Create();
			tick.ForeColor = Color.Navy;
			tick.Length = 0.2f;
			Caption caption = gauge.Captions.Create();
			caption.Text = "km/h";
			caption.Position = new PointFF(0f, -0.5f);
			caption.ForeColor = Color.Green;
			string path = TempFile();
			gauge.SaveXML(path);

			var loaded = GaugeTests.NewGauge();
			loaded.LoadXML(path);
			Assert.Equal(Describe(gauge), Describe(loaded));
			// Compares every third pixel from 0 to 198 on both axes, which is 67 by 67 samples.
			Bitmap expected = GaugeTests.Paint(gauge), actual = GaugeTests.Paint(loaded);
			for(int x = 0; x < 200; x += 3)
				for(int y = 0; y < 200; y += 3)
					Assert.Equal(expected.GetPixel(x, y), actual.GetPixel(x, y));
		}

		[Fact]
		public void PartialFileLoadsWithDefaultsAndReplacesTheScales()
		{
			var gauge = GaugeTests.NewGauge();
			// Painting first and then adding a scale gives the gauge existing state, so the load
			// must replace it rather than fill an empty gauge.
			GaugeTests.Paint(gauge);
			gauge.Scales.Create();
			gauge.LoadXML(TempFile("<AGauge><Scales><Scale><MaxValue>20</MaxValue><Needles><Needle><Value>4</Value></Needle></Needles></Scale></Scales></AGauge>"));
			GaugeTests.Paint(gauge);
			Assert.Equal(1, gauge.Scales.Count);
			AngularScale scale = gauge.Scales[0];
			// Only MaxValue 20 and needle Value 4 come from the file. The rest are defaults: the
			// name Scale1, angles 220 and 140, minimum 0, and a needle with length 0.65, width 0.1
			// and tail 0.
			Assert.Equal("Scale1 220 140 0 20 False Clockwise 0 0 1 True|4 Line 0.65 0.1 0 Color [Black] False False 1 True|", Describe(gauge));
			Assert.Equal(0, gauge.Captions.Count);
			// A file whose root element is not AGauge is rejected with ArgumentException.
			Assert.Throws<ArgumentException>(() => gauge.LoadXML(TempFile("<Other/>")));
		}

		[Fact]
		public void ValuesAreWrittenInTheInvariantCultureAndOnlyWhenNotDefault()
		{
			// Keeps the thread culture so the finally block can restore it for later tests on this
			// thread.
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				// German formatting would write 2,5, so finding 2.5 in the file shows the saved
				// text is culture-invariant.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
				var gauge = GaugeTests.NewGauge();
				Needle needle = gauge.Scales.Create().Needles.Create();
				needle.Value = 2.5;
				// 0.1 equals the default needle width shown in the expected string above, so no
				// Width element should be written.
				needle.Width = 0.1f;
				string path = TempFile();
				gauge.SaveXML(path);
				string text = File.ReadAllText(path);
				Assert.Contains("<Value>2.5</Value>", text);
				Assert.DoesNotContain("<Width>", text);
				Assert.DoesNotContain("<MaxValue>", text);
				var loaded = GaugeTests.NewGauge();
				loaded.LoadXML(path);
				Assert.Equal(2.5, loaded.Scales[0].Needles[0].Value);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
