/*
 * Maps values to angles on a circular gauge scale and back, and groups the needles, ticks and
 * annulars drawn against that scale. CalcScaleFactors normalizes the start and stop angles, swaps
 * them for counterclockwise direction, and derives a degrees-per-unit factor, linear or log10.
 * GetPosition and GetValueFromAngle read those cached fields, so the Direction, LogScale,
 * MinValue, MaxValue, StartAngle and StopAngle setters recompute them before redrawing, except
 * while the control is initializing. OnPaint caches the drawing transform and its inverse, which
 * GetAngleFromPoint needs, so point-to-value lookups require a prior paint. The two collection
 * classes create, add and paste needles and scales, initializing each item with the owning control
 * before storing it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using GALDALOR.Instruments.Common;

namespace GALDALOR.Instruments.AGauge
{
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class AngularScale : BaseCollectionObject, IFlashTrackInfo, ITrack2DBarInfo, IScale
	{
		
		bool _visible = true;
		float _scale = 1;
		
		/// <summary>
		/// With clockwise direction these defaults give a minimum angle of 220 and a maximum of 140
		/// + 360 = 500, a 280-degree sweep.
		/// </summary>
		float _startAngle = 220;
		float _stopAngle = 140;
		bool _logScale = false;
		/// <summary>
		/// Degrees per value unit, or per decade when _logScale is set; negative when the direction
		/// is counterclockwise.
		/// </summary>
		double _scaleFactor;
		/// <summary>
		/// Min and max angles after normalization; the max can exceed 360 once the sweep is
		/// unwrapped.
		/// </summary>
		double _minValueAngle;
		double _maxValueAngle;
		double _logMax;
		double _logMin;
		double _maxValue;
		double _minValue;

		AngularTickCollection _ticks = null;
		AnnularCollection _annulars = null;
		NeedleCollection _needles = null;

		RotationDirectionEnum _direction;
		PointFF _position;
		
		/// <summary>
		/// Set by every OnPaint; invertmatrix stays null until the first paint.
		/// </summary>
		internal Matrix matrix;
		internal Matrix invertmatrix;
		internal Matrix Transform;

		public AngularScale()
		{
			// Children start with no control; Initialize hands them the control later through
			// SetControl.
			_needles = new NeedleCollection(null, this);
			_ticks = new AngularTickCollection(null, this);
			_annulars = new AnnularCollection(null, this);

			// ResetProperties also computes the scale factors, so GetPosition works before the
			// scale joins a control.
			ResetProperties();
		}
		
		/// <summary>
		/// Runs when the scale is added to a collection: passes the control down to the three child
		/// collections, then recomputes the factors and redraws.
		/// </summary>
		protected override void Initialize(IBaseControl basecontrol, GALDALOR.Instruments.Common.BaseCollection collection)
		{
			base.Initialize(basecontrol, collection);
			
			((IBaseObject)_needles).SetControl(_control);
			((IBaseObject)_ticks).SetControl(_control);
			((IBaseObject)_annulars).SetControl(_control);

			CalcScaleFactors();
			this.StaticUpdate();
		}
		
		public override void Dispose()
		{
			base.Dispose();
			
			_annulars.Dispose();
			_needles.Dispose();
			_ticks.Dispose();
		}

		[Description("Fires on completion of an update.")]
		public event EventHandler Updated;
		
		void FireUpdated()
		{
			if(Updated != null) Updated(this, EventArgs.Empty);
		}

		/// <summary>
		/// Each scalar is written with the same default that ReadXML supplies for it, so the two
		/// methods must be edited together.
		/// </summary>
		protected override void WriteXML(XMLPersist info)
		{
			info.AddValue("Name", _name);
			info.AddValue("MaxValue", _maxValue, 10.0);
			info.AddValue("MinValue", _minValue, 0.0);
			info.AddValue("Visible", _visible, true);
			info.AddValue("Direction", _direction, RotationDirectionEnum.Clockwise);
			info.AddValue("StopAngle", _stopAngle, 140F);
			info.AddValue("StartAngle", _startAngle, 220F);
			info.AddValue("LogScale", _logScale, false);
			info.AddValue("Scale", _scale, 1F);
			info.AddValue("Needles", _needles);
			info.AddValue("Ticks", _ticks);
			info.AddValue("Annulars", _annulars);
			info.AddValue("Position", new PointF(_position.X, _position.Y), new PointF(0.0f, 0.0f));
		}
		
		/// <summary>
		/// Fields are filled directly, bypassing the setters, so CalcScaleFactors has to run at the
		/// end.
		/// </summary>
		protected override void ReadXML(XMLPersist info)
		{
			string s = "";

			info.GetValue("Name", ref s, "Scale1");
			base.Name = s;
			
			info.GetValue("MaxValue", ref _maxValue, 10.0);
			info.GetValue("MinValue", ref _minValue, 0.0);
			
			info.GetValue("Visible", ref _visible, true);
			// The enum comes back through the return value rather than a ref argument, so it is
			// cast.
			_direction = (RotationDirectionEnum)info.GetValue("Direction", _direction, RotationDirectionEnum.Clockwise);
			info.GetValue("StopAngle", ref _stopAngle, 140F);
			info.GetValue("StartAngle", ref _startAngle, 220F);
			info.GetValue("LogScale", ref _logScale, false);
			info.GetValue("Scale", ref _scale, 1.0F);
			
			info.GetValue("Needles", _needles);
			info.GetValue("Ticks", _ticks);
			info.GetValue("Annulars", _annulars);
			
			PointF temp = new PointF(0.0F, 0.0F);
			info.GetValue("Position", ref temp, new PointF(0.0f, 0.0f));
			// A new PointFF replaces the old one, so the Updated handler has to be attached again.
			_position = new PointFF(temp.X, temp.Y);
			_position.Updated += OnUpdated;
			
			this.CalcScaleFactors();
		}

		/// <summary>
		/// Example with defaults, clockwise, range 0..10: min angle 220, stop 140 is below it and
		/// becomes 500, factor (500 - 220) / 10 = 28 degrees per unit. Counterclockwise swaps the
		/// angles to 500 and 220, giving -28.
		/// </summary>
		internal void CalcScaleFactors()
		{
			_minValueAngle = _startAngle;
			_maxValueAngle = _stopAngle;

			while(_minValueAngle < 0) _minValueAngle += 360.0;
			while(_minValueAngle > 360) _minValueAngle -= 360.0;
			while(_maxValueAngle < 0) _maxValueAngle += 360.0;
			while(_maxValueAngle > 360) _maxValueAngle -= 360.0;
			// Unwrapping keeps the clockwise sweep from start to stop positive even when it
			// crosses 0 degrees.
			if(_maxValueAngle < _minValueAngle) _maxValueAngle += 360.0;
			if(_direction == RotationDirectionEnum.Counterclockwise)
			{
				double temp = _minValueAngle;
				_minValueAngle = _maxValueAngle;
				_maxValueAngle = temp;
			}
			
			if(_logScale)
			{
				// Log10 is undefined for values of 0 or below, so such limits are rewritten to 1
				// in the stored fields. Example: 0..1000 becomes 1..1000, a log range of 0..3, and
				// a factor of 280 / 3 ≈ 93.3 degrees per decade.
				if(_minValue <= 0) _minValue = 1;
				if(_maxValue <= 0) _maxValue = 1;

				// Equal limits would divide by zero; for example 5..5 becomes 5..6.
				if(_minValue == _maxValue) _maxValue++;
				
				_logMax = Math.Log10(_maxValue);
				_logMin = Math.Log10(_minValue);
				_scaleFactor = (_maxValueAngle - _minValueAngle) / (_logMax - _logMin);
			}
			else
			{
				if(_minValue == _maxValue) _maxValue++;
				_scaleFactor = (_maxValueAngle - _minValueAngle) / (_maxValue - _minValue);
			}

			// Annular shapes depend on these factors, so they are rebuilt whenever the factors
			// change.
			foreach(Annular annular in Annulars)
				annular.UpdateShape();
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Collections")]
		[Description("The AnnularCollection object associated with the scale.")]
		public AnnularCollection Annulars
		{
			get{return _annulars;}
		}

		[Description("The direction of increasing values.")]
		[DefaultValue(RotationDirectionEnum.Clockwise)]
		public RotationDirectionEnum Direction
		{
			get{return _direction;}
			set
			{
				_direction = value;
				if(_control != null) if(!_control.IsInitializing())
				{
					this.CalcScaleFactors();
					this.StaticUpdate();
				}
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[Description("The value indicates that the scale is, or is not, logorithmic.")]
		[DefaultValue(false)]
		public bool LogScale
		{
			get{return _logScale;}
			set
			{
				_logScale = value;
				if(_control != null) if(!_control.IsInitializing())
				{
					this.CalcScaleFactors();
					this.StaticUpdate();
				}
			}
		}
		
		/// <summary>
		/// 0 means untouched, 1 means IsMaxValueNegative arrived before MaxValue, and 2 means
		/// MaxValue has been assigned.
		/// </summary>
		int _isMaxValueNegative = 0;

		[Description("The maximum value displayed by the scale.")]
		[DefaultValue(10.0)]
		[NotifyParentProperty(true)]
		public double MaxValue
		{
			get{return _maxValue;}
			set
			{
				// If the negative flag came first, a positive incoming value is negated. For
				// example, IsMaxValueNegative = true followed by MaxValue = 5 stores -5.
				if(_isMaxValueNegative == 1 && value > 0.0) value = -value;
				_isMaxValueNegative = 2;
				_maxValue = value;
				if(_control != null) if(!_control.IsInitializing())
				{
					this.CalcScaleFactors();
					this.StaticUpdate();
				}
			}
		}

		[Description("Design-time property used to overcome .NET inability to properly persist negative real values at design time.")]
		[Browsable(false)]
		[DefaultValue(false)]
		public bool IsMaxValueNegative
		{
			get{return _maxValue < 0.0;}
			set
			{
				// Once MaxValue is set, the flag negates the stored value directly; this path does
				// not recompute the scale factors.
				if(_isMaxValueNegative == 2)
				{
					if(value && _maxValue > 0.0) _maxValue = -_maxValue;
				}
				else
				{
					if(value) _isMaxValueNegative = 1;
				}
			}
		}

		int _isMinValueNegative = 0;

		[Description("The minimum value displayed by the scale.")]
		[DefaultValue(0.0)]
		public double MinValue
		{
			get{return _minValue;}
			set
			{
				// Same ordering scheme as MaxValue, using _isMinValueNegative.
				if(_isMinValueNegative == 1 && value > 0.0) value = -value;
				_isMinValueNegative = 2;
				_minValue = value;
				if(_control != null) if(!_control.IsInitializing())
				{
					this.CalcScaleFactors();
					this.StaticUpdate();
				}
			}
		}

		[Browsable(false)]
		[DefaultValue(false)]
		[Description("Design-time property used to overcome .NET inability to properly persist negative real values at design time.")]
		public bool IsMinValueNegative
		{
			get{return _minValue < 0.0;}
			set
			{
				if(_isMinValueNegative == 2)
				{
					if(value && _minValue > 0.0) _minValue = -_minValue;
				}
				else
				{
					if(value) _isMinValueNegative = 1;
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Collections")]
		[Description("The NeedleCollection object associated with the scale.")]
		public NeedleCollection Needles
		{
			get{return _needles;}
		}

		[DefaultValue(typeof(PointFF), "0.0f, 0.0f")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor(typeof(Track2DBarValueEditor), typeof(UITypeEditor))]
		[Description("The offset Position of the scale center")]
		public PointFF Position
		{
			// The existing PointFF is updated in place, so the Updated subscription made in
			// ResetProperties or ReadXML stays attached.
			get{return _position;}
			set
			{
				_position.X = value.X;
				_position.Y = value.Y;
				this.StaticUpdate();
			}
		}

		[Description("The scaling value applied to the scale.")]
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DefaultValue(1.0f)]
		public float Scale
		{
			get{return _scale;}
			set
			{
				// Non-positive or unchanged values are ignored; Scale only affects the paint
				// transform, so no factors are recomputed.
				if(value > 0.0f && _scale != value) 
				{
					_scale = value;
					this.StaticUpdate();
				}
			}
		}

		[Description("The starting angle defining the angular extents displayed by this scale.")]
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DefaultValue(220.0f)]
		public float StartAngle
		{
			get 
			{
				// Only negative angles are lifted into range (-90 reads as 270); values above 360
				// are returned unchanged.
				float tempAngle = _startAngle;
				while(tempAngle < 0.0) tempAngle += 360.0f;
				return tempAngle;
			}
			set 
			{
				_startAngle = value;
				if(_control != null) if(!_control.IsInitializing())
				{
					this.CalcScaleFactors();
					this.StaticUpdate();
				}
			}
		}

		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DefaultValue(140.0f)]
		[Description("The ending angle defining the angular extents displayed by this scale.")]
		public float StopAngle
		{
			get 
			{
				float tempAngle = _stopAngle;
				while(tempAngle < 0.0) tempAngle += 360.0f;
				return tempAngle;
			}
			set 
			{
				_stopAngle = value;
				if(_control != null) if(!_control.IsInitializing())
				{
					this.CalcScaleFactors();
					this.StaticUpdate();
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Collections")]
		[Description("The AngularTickCollection object associated with this scale.")]
		public AngularTickCollection Ticks
		{
			get{return _ticks;}
		}

		[Description("Determines whether this scale is visible.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get{return _visible;}
			set
			{
				_visible = value;
				this.StaticUpdate();
			}
		}
		
		/// <summary>
		/// Example with the default linear scale: Value 5 gives 220 + 28 * 5 = 360. Results may
		/// exceed 360, such as 500 at the maximum. In log mode Value must be positive.
		/// </summary>
		public float GetPosition(double Value)
		{
			float pos;
			if(_logScale)
			{
				pos = (float)(_minValueAngle + _scaleFactor * (Math.Log10(Value) - _logMin));
			}
			else
			{
				pos = (float)(_minValueAngle + _scaleFactor * (Value - _minValue));
			}
			return pos;
		}
		
		/// <summary>
		/// Maps the device point back through the inverse paint transform into scale-centred
		/// coordinates. Atan2(X, Y) measures the angle from the positive Y axis toward positive X,
		/// and the result is folded into 0..360 degrees.
		/// </summary>
		public float GetAngleFromPoint(PointF point)
		{
			PointF[] pt = new PointF[] { new PointF(point.X, point.Y) };
			invertmatrix.TransformPoints(pt);
			double ang = Math.Atan2(pt[0].X, pt[0].Y) * 180.0 / Math.PI;
			if(ang < 0.0) ang = 360.0 + ang;
			return (float)ang;
		}

		public double GetValueFromPoint(PointF point)
		{
			float ang = GetAngleFromPoint(point);
			return GetValueFromAngle(ang);
		}

		/// <summary>
		/// Inverse of GetPosition. Example: angle 360 on the default scale gives (360 - 220) / 28 +
		/// 0 = 5. In log mode the linear result is an exponent of 10.
		/// </summary>
		public double GetValueFromAngle(float angle)
		{
			if(!_logScale)
			{
				return ((angle - _minValueAngle) / _scaleFactor + _minValue);
			}
			else
			{
				return Math.Pow(10.0f, ((angle - _minValueAngle) / _scaleFactor + _logMin));
			}
		}
		
		/// <summary>
		/// Restores angles, direction, limits, visibility and position; _scale and the child
		/// collections are left as they are.
		/// </summary>
		internal void ResetProperties() 
		{
			_direction = RotationDirectionEnum.Clockwise;
			
			_stopAngle = 140;
			_startAngle = 220;

			_position = new PointFF(0.0f, 0.0f);
			_position.Updated += OnUpdated;
			
			_logScale = false;
			_visible = true;
			_maxValue = 10.0;
			_minValue = 0.0;
			CalcScaleFactors();
		}
		
		void ITrack2DBarInfo.Configure(string context, Track2DBar bar)
		{
			// Both axes span ±1.5, with the Y range given in reverse order.
			bar.XMax = 1.5;
			bar.XMin = -1.5;
			bar.YMax = -1.5;
			bar.YMin = 1.5;
		}
		
		void IFlashTrackInfo.Configure(string context, FlashTrackBar bar)
		{
			// Defaults first; the editing property named by context then overrides the range.
			bar.Min = 0.0;
			bar.Max = 10.0;
			bar.ShowGradient = true;
			bar.ShowPercentage = false;
			bar.ShowValue = true;
			bar.UsesRelativeScale = false;

			if(context == "StartAngle" || context == "StopAngle")
			{
				bar.Min = -360.0;
				bar.Max = 360.0;
			}
			else if(context == "Scale")
			{
				bar.Min = 0.01;
				bar.Max = 2.0;
				bar.UsesRelativeScale = true;
			}
		}
		
		protected internal override void OnPaint(Graphics g)
		{
			// Both calls prepend, so a point is scaled first, then offset by Position, then mapped
			// by the incoming transform. As a result Position is not multiplied by Scale.
			g.TranslateTransform(_position.X, _position.Y, MatrixOrder.Prepend);
			g.ScaleTransform(_scale, _scale);
			
			// Graphics.Transform returns a copy, so later changes to g do not alter the cached
			// matrix.
			matrix = g.Transform;
			invertmatrix = matrix.Clone();
			invertmatrix.Invert();
		}
		
		/// <summary>
		/// Removes the child collections from the configuration tree before detaching this scale
		/// from its owning collection.
		/// </summary>
		protected override bool TreeRemove()
		{
			base.TreeRemove();
			((IBaseObject)_ticks).TreeRemove();
			((IBaseObject)_annulars).TreeRemove();
			((IBaseObject)_needles).TreeRemove();
			((IBaseCollection)_collection).RemoveObject(this);
			return true;
		}
		
		/// <summary>
		/// The dialog and tree node are kept so this scale's children can be shown under its node.
		/// </summary>
		protected override void ConfigureTree(UIConfigDialog dlg, TreeNode treenode)
		{
			_dialog = dlg;
			_treeNode = treenode;

			_dialog.AddObject(_needles, treenode);
			_dialog.AddObject(_annulars, treenode);
			_dialog.AddObject(_ticks, treenode);
		}
		
		/// <summary>
		/// Fired by the Position point when its coordinates change.
		/// </summary>
		void OnUpdated(object sender, EventArgs e)
		{
			this.StaticUpdate();
		}
	}

	[ToolboxItem(false)]
	public class NeedleCollection : GALDALOR.Instruments.Common.BaseCollection
	{
		internal IScale _scale;
		
		/// <summary>
		/// The parent scale goes to the base class and is kept in _scale; dropping the last
		/// character of "Needles" gives the child name "Needle".
		/// </summary>
		internal NeedleCollection(object basecontrol, IScale ParentScale) : base((IBaseControl)basecontrol, ParentScale)
		{
			_scale = ParentScale;
			_name = "Needles";
			_rootChildName = _name.Substring(0, _name.Length - 1);
		}
		
		[Description("Creates a new Needle instance and adds it to the NeedleCollection.")]
		public Needle Create()
		{
			Needle needle = new Needle();
			Add(needle);
			return needle;
		}

		[Description("Gets an existing Needle object in the NeedleCollection.")]
		public new Needle this[object Index]
		{
			get {return (Needle)((IBaseCollection)this).Find(Index);}
		}

		[Description("Adds an existing Needle object to the collection.")]
		public int Add(Needle needle)
		{
			((IBaseCollectionObject)needle).Initialize(_control, this);
			int i = _list.Add(needle);
			if(_control != null)
			{
				if(((Control)_control).Container != null) ((Control)_control).Container.Add(needle);
				_control.DynamicUpdate();
				_control.SetDirty(true);
			}
			return i;
		}
		
		protected override IBaseObject CreateObject()
		{
			return Create();
		}

		protected override int Add(object o)
		{
			return Add((Needle)o);
		}

		/// <summary>
		/// Only Needle instances can be pasted into this collection.
		/// </summary>
		protected override bool CanPaste(Object pasteobject)
		{
			if(pasteobject is Needle) return true;
			return false;
		}

		protected internal override void OnPaint(Graphics g)
		{
			// Needles are painted in list order, so later ones are drawn over earlier ones.
			foreach(IBaseObject o in _list) o.OnPaint(g);
		}

	}

	[ToolboxItem(false)]
	public class AngularScaleCollection : GALDALOR.Instruments.Common.BaseCollection
	{
		/// <summary>
		/// Scales have no parent object; the child name becomes "Scale".
		/// </summary>
		internal AngularScaleCollection(object basecontrol) : base((IBaseControl)basecontrol)
		{
			_name = "Scales";
			_rootChildName = _name.Substring(0, _name.Length - 1);
		}
		
		[Description("Creates a new AngularScale instance and adds it to the AngularScaleCollection.")]
		public AngularScale Create()
		{
			AngularScale scale = new AngularScale();
			Add(scale);
			return scale;
		}

		[Description("Gets an existing AngularScale object in the AngularScaleCollection.")]
		public new AngularScale this[object Index]
		{
			get {return (AngularScale)((IBaseCollection)this).Find(Index);}
		}

		[Description("Adds an existing AngularScale to the collection.")]
		public int Add(AngularScale scale)
		{
			((IBaseCollectionObject)scale).Initialize(_control, this);
			int i = _list.Add(scale);
			if(_control != null)
			{
				if(((Control)_control).Container != null) ((Control)_control).Container.Add(scale);
				_control.StaticUpdate();
				_control.SetDirty(true);
			}
			return i;
		}
		
		protected override IBaseObject CreateObject()
		{
			return Create();
		}

		protected override int Add(object o)
		{
			return Add((AngularScale)o);
		}

		protected override bool CanPaste(Object pasteobject)
		{
			if(pasteobject is AngularScale) return true;
			return false;
		}

	}
}
