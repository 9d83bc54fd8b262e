/*
 * Draws evenly spaced radial tick marks for the scale that owns the collection.
 * AngularTickCollection creates and adds the ticks and accepts only ticks on paste. For each tick,
 * the scale turns the value into an angle, and the tick is drawn as a line from Radius inward by
 * Length. Every setter asks the control to repaint its static layer. WriteXML and ReadXML store
 * the five settings, each with its default.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// Tick marks along the scale, one every Interval from MinValue to MaxValue.
	/// </summary>
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class AngularTick : BaseCollectionObject
	{
		private IScale _scale;
		private double _interval = 1.0;
		private float _radius = 0.8f;
		private float _length = 0.1f;
		private float _width = 0.02f;
		private Color _foreColor = Color.Black;

		protected override void Initialize(IBaseControl basecontrol, BaseCollection collection)
		{
			base.Initialize(basecontrol, collection);
			// Taken from the collection, which gets it from its constructor. Without it, OnPaint
			// draws nothing.
			_scale = collection._parentScale;
		}

		protected internal override void OnPaint(Graphics g)
		{
			// An interval of zero or less would never advance the loop, so nothing is drawn.
			if(_scale == null || _interval <= 0)
				return;
			using(Pen pen = new Pen(_foreColor, _width))
			{
				// The slack of a millionth of an interval keeps the tick at MaxValue when repeated
				// addition rounds just past it.
				for(double v = _scale.MinValue; v <= _scale.MaxValue + _interval * 1e-6; v += _interval)
				{
					// GetPosition gives degrees. With sin for X and cos for Y in the Y-up units,
					// angle 0 points straight up and 90 points right.
					double a = _scale.GetPosition(v) * Math.PI / 180.0;
					float sin = (float)Math.Sin(a);
					float cos = (float)Math.Cos(a);
					// The outer end is at Radius and the inner end is at Radius minus Length. For
					// example, with the defaults the tick runs from 0.8 to 0.7.
					g.DrawLine(pen, _radius * sin, _radius * cos, (_radius - _length) * sin, (_radius - _length) * cos);
				}
			}
		}

		[Description("The scale value between two ticks.")]
		[DefaultValue(1.0)]
		public double Interval
		{
			get { return _interval; }
			set { _interval = value; StaticUpdate(); }
		}

		[Description("The radius where the ticks start.")]
		[DefaultValue(0.8f)]
		public float Radius
		{
			get { return _radius; }
			set { _radius = value; StaticUpdate(); }
		}

		[Description("The length of the ticks, inwards.")]
		[DefaultValue(0.1f)]
		public float Length
		{
			get { return _length; }
			set { _length = value; StaticUpdate(); }
		}

		[Description("The line width of the ticks.")]
		[DefaultValue(0.02f)]
		public float Width
		{
			get { return _width; }
			set { _width = value; StaticUpdate(); }
		}

		[Category("Appearance")]
		[Description("The color of the ticks.")]
		[DefaultValue(typeof(Color), "Black")]
		public Color ForeColor
		{
			get { return _foreColor; }
			set { _foreColor = value; StaticUpdate(); }
		}

		protected override void WriteXML(XMLPersist info)
		{
			info.AddValue("Interval", _interval, 1.0);
			info.AddValue("Radius", _radius, 0.8f);
			info.AddValue("Length", _length, 0.1f);
			info.AddValue("Width", _width, 0.02f);
			info.AddValue("ForeColor", _foreColor, Color.Black);
		}

		protected override void ReadXML(XMLPersist info)
		{
			info.GetValue("Interval", ref _interval, 1.0);
			info.GetValue("Radius", ref _radius, 0.8f);
			info.GetValue("Length", ref _length, 0.1f);
			info.GetValue("Width", ref _width, 0.02f);
			info.GetValue("ForeColor", ref _foreColor, Color.Black);
		}
	}

	[ToolboxItem(false)]
	public class AngularTickCollection : BaseCollection
	{
		public AngularTickCollection(object control, IScale scale)
			: base((IBaseControl)control, scale)
		{
			_name = "Ticks";
			_rootChildName = "Tick";
		}

		[Description("Creates a new AngularTick instance and adds it to the AngularTickCollection.")]
		public AngularTick Create()
		{
			AngularTick tick = new AngularTick();
			Add(tick);
			return tick;
		}

		[Description("Adds an existing AngularTick object to the collection.")]
		public int Add(AngularTick tick)
		{
			return AddItem(tick);
		}

		protected override IBaseObject CreateObject()
		{
			return Create();
		}

		protected override int Add(object o)
		{
			return Add((AngularTick)o);
		}

		protected override bool CanPaste(object pasteobject)
		{
			return pasteobject is AngularTick;
		}
	}
}
