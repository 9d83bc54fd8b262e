/*
 * Builds a filled ring segment as a closed polygon and hands it to Shape.SetShape. The segment
 * runs from StartValue to StopValue on the parent scale and from InnerRadius to OuterRadius. The
 * outline is rebuilt on Initialize, on every change of values or radii, and after ReadXML. Each of
 * those setters also asks for a static repaint. AnnularCollection creates and adds bands and
 * accepts only Annulars on paste.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// A coloured band along the scale between two values and two radii.
	/// </summary>
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class Annular : Shape
	{
		/// <summary>
		/// Segments per arc, so each arc has Steps + 1 points.
		/// </summary>
		private const int Steps = 64;
		private IScale _scale;
		private double _startValue = 0.0;
		private double _stopValue = 10.0;
		private float _innerRadius = 0.7f;
		private float _outerRadius = 0.8f;

		public Annular()
		{
			_backColor = Color.Red;
		}

		protected override void Initialize(IBaseControl basecontrol, BaseCollection collection)
		{
			base.Initialize(basecontrol, collection);
			_scale = collection._parentScale;
			UpdateShape();
		}

		// Rebuilds the band from the scale: the outer arc from start to stop, then the inner arc back.
		protected internal override void UpdateShape()
		{
			if(_scale == null)
				return;
			// Both values are clamped to the scale range first. On a 0 to 10 scale, a band from 8
			// to 12 ends at 10.
			double a0 = _scale.GetPosition(Clamp(_startValue));
			double a1 = _scale.GetPosition(Clamp(_stopValue));
			// Two floats per point for two arcs of 65 points each: 4 * 65 = 260.
			float[] v = new float[4 * (Steps + 1)];
			for(int i = 0; i <= Steps; i++)
			{
				// Interpolates the angle in degrees. If a1 is below a0, the arcs simply run the
				// other way.
				double a = (a0 + (a1 - a0) * i / Steps) * Math.PI / 180.0;
				// j fills from the end backward, so the inner arc is stored reversed and the
				// polygon closes without crossing. At i = 0, j = 258, the last pair. At i = 64, j
				// = 130, right after the outer arc ends at index 129.
				int j = v.Length - 2 * (i + 1);
				v[2 * i] = (float)(_outerRadius * Math.Sin(a));
				v[2 * i + 1] = (float)(_outerRadius * Math.Cos(a));
				v[j] = (float)(_innerRadius * Math.Sin(a));
				v[j + 1] = (float)(_innerRadius * Math.Cos(a));
			}
			SetShape(v);
		}

		private double Clamp(double value)
		{
			return Math.Max(_scale.MinValue, Math.Min(_scale.MaxValue, value));
		}

		/// <summary>
		/// Rebuilds the outline before requesting the repaint, so the next paint uses the new
		/// shape.
		/// </summary>
		private void Changed()
		{
			UpdateShape();
			StaticUpdate();
		}

		[Category("Appearance")]
		[Description("The background color used to render this object.")]
		[DefaultValue(typeof(Color), "Red")]
		public Color BackColor
		{
			get { return _backColor; }
			// Only the fill changes, so the outline is not rebuilt.
			set { _backColor = value; _rebuild = true; StaticUpdate(); }
		}

		[Description("The scale value where the band starts.")]
		[DefaultValue(0.0)]
		public double StartValue
		{
			get { return _startValue; }
			set { _startValue = value; Changed(); }
		}

		[Description("The scale value where the band stops.")]
		[DefaultValue(10.0)]
		public double StopValue
		{
			get { return _stopValue; }
			set { _stopValue = value; Changed(); }
		}

		[Description("The inner radius of the band.")]
		[DefaultValue(0.7f)]
		public float InnerRadius
		{
			get { return _innerRadius; }
			set { _innerRadius = value; Changed(); }
		}

		[Description("The outer radius of the band.")]
		[DefaultValue(0.8f)]
		public float OuterRadius
		{
			get { return _outerRadius; }
			set { _outerRadius = value; Changed(); }
		}

		protected override void WriteXML(XMLPersist info)
		{
			info.AddValue("StartValue", _startValue, 0.0);
			info.AddValue("StopValue", _stopValue, 10.0);
			info.AddValue("InnerRadius", _innerRadius, 0.7f);
			info.AddValue("OuterRadius", _outerRadius, 0.8f);
			base.WriteXML(info);
		}

		protected override void ReadXML(XMLPersist info)
		{
			info.GetValue("StartValue", ref _startValue, 0.0);
			info.GetValue("StopValue", ref _stopValue, 10.0);
			info.GetValue("InnerRadius", ref _innerRadius, 0.7f);
			info.GetValue("OuterRadius", ref _outerRadius, 0.8f);
			base.ReadXML(info);
			// The fields were set directly, bypassing Changed, so the outline must be rebuilt
			// here.
			UpdateShape();
		}
	}

	[ToolboxItem(false)]
	public class AnnularCollection : BaseCollection
	{
		public AnnularCollection(object control, IScale scale)
			: base((IBaseControl)control, scale)
		{
			_name = "Annulars";
			_rootChildName = "Annular";
		}

		[Description("Creates a new Annular instance and adds it to the AnnularCollection.")]
		public Annular Create()
		{
			Annular annular = new Annular();
			Add(annular);
			return annular;
		}

		[Description("Adds an existing Annular object to the collection.")]
		public int Add(Annular annular)
		{
			return AddItem(annular);
		}

		protected override IBaseObject CreateObject()
		{
			return Create();
		}

		protected override int Add(object o)
		{
			return Add((Annular)o);
		}

		protected override bool CanPaste(object pasteobject)
		{
			return pasteobject is Annular;
		}
	}
}
