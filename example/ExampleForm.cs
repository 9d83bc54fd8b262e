/*
 * Builds a window with one gauge, a label and a button. The gauge has a scale with default ticks,
 * a band from 8 to 10, a needle that the mouse and keys can move, and a caption. The label shows
 * the needle value and is refreshed from the gauge's Turn and Change events. The button opens the
 * gauge's configuration dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GALDALOR.Instruments.AGauge;
using GALDALOR.Instruments.Common;

namespace AGaugeExample
{
	/// <summary>
	/// One gauge: a scale with ticks, a band, a needle that the mouse, the wheel and the keys move, and a caption.
	/// </summary>
	public class ExampleForm : Form
	{
		private AGauge _gauge = new AGauge();
		private Needle _needle;
		private Label _label = new Label();

		public ExampleForm()
		{
			Text = "AGauge example";
			ClientSize = new Size(320, 360);
			_gauge.SetBounds(10, 10, 300, 300);
			_gauge.BackColor = Color.WhiteSmoke;
			_gauge.BorderType = BevelTypeEnum.Solid;

			AngularScale scale = _gauge.Scales.Create();
			scale.Ticks.Create();
			Annular band = scale.Annulars.Create();
			band.StartValue = 8.0;
			band.StopValue = 10.0;
			_needle = scale.Needles.Create();
			_needle.MouseControl = true;
			_needle.KeyboardInput = true;
			_needle.BackColor = Color.DarkBlue;
			_needle.Value = 3.0;
			Caption caption = _gauge.Captions.Create();
			caption.Text = "AGauge";
			// Units have Y up and 1 as half the smaller side, so (0, -0.4) centres the text a
			// little below the middle.
			caption.Position = new PointFF(0f, -0.4f);
			_gauge.Turn += OnValue;
			_gauge.Change += OnValue;

			_label.SetBounds(10, 324, 200, 24);
			Button configure = new Button();
			configure.Text = "Configure";
			configure.SetBounds(220, 320, 90, 28);
			configure.Click += delegate { _gauge.ShowConfigDialog(); };
			Controls.AddRange(new Control[] { _gauge, _label, configure });
			// Called once directly so the label reads "Value: 3.00" before any event fires.
			OnValue(this, EventArgs.Empty);
		}

		private void OnValue(object sender, EventArgs e)
		{
			_label.Text = "Value: " + _needle.Value.ToString("0.00");
		}

		[STAThread]
		private static void Main()
		{
			Application.Run(new ExampleForm());
		}
	}
}
