/*
 * Needle is a gauge pointer: a polygon rotated to a double value, with the value mapped to an
 * angle through the scale shared by its owning NeedleCollection. Property setters store a field
 * and then rebuild the polygon with UpdateNeedleShape, refresh the drawing through StaticUpdate or
 * DynamicUpdate, or both. WriteXML and ReadXML use the same keys and defaults, and ReadXML
 * rebuilds the shape after loading. OnPaint clamps the value against the scale, turns it into a
 * position and rotates the shape before the base class paints it. NeedleSerializer adds designer
 * code for Width, Length, Value and Tail, whose designer serialization is marked Hidden.
 */
using System;
using System.Drawing;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using GALDALOR.Instruments.Common;
using System.Drawing.Design;

namespace GALDALOR.Instruments.AGauge
{

	[Serializable]
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	[DesignerSerializer(typeof(NeedleSerializer),typeof(CodeDomSerializer))]
	public class Needle : Shape, IFlashTrackInfo
	{
		/// <summary>
		/// Taken from the owning collection in Initialize; OnPaint and the "Value" context of
		/// Configure read its bounds through it.
		/// </summary>
		internal IScale _scale;

		private bool _visible;
		private bool _mouseControl;

		private bool _keyboardInput;

		private bool _clip;
		private bool _snap;
		private float _length;
		private float _width;
		private float _tail;

		private double _value;
		private double _smallStep;
		private double _largeStep;
		private double _snapIncrement;

		private NeedleStyle _style;

		public Needle()
		{
			ResetProperties();
		}

		protected override void Initialize(IBaseControl basecontrol, BaseCollection collection )
		{
			base.Initialize( basecontrol, collection );
			// The cast throws InvalidCastException for any collection that is not a
			// NeedleCollection. The shape is rebuilt here because properties may have been set
			// before the needle joined a collection.
			_scale = ((NeedleCollection)collection)._scale;
			UpdateNeedleShape();
		}

		protected override void WriteXML( XMLPersist info )
		{
			// Keys and defaults here must match those in ReadXML, or a saved needle reloads with
			// different values.
			info.AddValue( "Clip"			, _clip		, false );
			info.AddValue( "Snap"			, _snap		, false );
			info.AddValue( "Value"			, _value	, 0.0 );
			info.AddValue( "SmallStep"		, _smallStep, 0.1 );
			info.AddValue( "LargeStep"		, _largeStep, 1.0 );
			info.AddValue( "SnapIncrement"	, _snapIncrement	, 1.0 );
			info.AddValue( "Visible"		, _visible		, true );
			info.AddValue( "MouseControl"	, _mouseControl	, false );
			info.AddValue( "KeyboardInput"	, _keyboardInput, false );
			info.AddValue( "Length"			, _length	, 0.65f );
			info.AddValue( "Width"			, _width	, 0.1f );
			info.AddValue( "Tail"			, _tail		, 0f );
			info.AddValue( "Style"			, _style	, NeedleStyle.Line );

			base.WriteXML( info );
		}

		protected override void ReadXML( XMLPersist info )
		{
			info.GetValue( "Clip"			, ref _clip		, false );
			info.GetValue( "Snap"			, ref _snap		, false );
			info.GetValue( "Value"			, ref _value	, 0.0 );
			info.GetValue( "SmallStep"		, ref _smallStep, 0.1 );
			info.GetValue( "LargeStep"		, ref _largeStep, 1.0 );
			info.GetValue( "SnapIncrement"	, ref _snapIncrement	, 1.0 );
			info.GetValue( "Visible"		, ref _visible		, true );
			info.GetValue( "MouseControl"	, ref _mouseControl	,false );
			info.GetValue( "KeyboardInput"	, ref _keyboardInput	, false );
			info.GetValue( "Length"			, ref _length	, 0.65f );
			info.GetValue( "Width"			, ref _width	, 0.1f );
			info.GetValue( "Tail"			, ref _tail		, 0f );
			// Style is read through the overload that returns an object, which is then cast back
			// to NeedleStyle.
			_style = (NeedleStyle)info.GetValue( "Style" , _style , NeedleStyle.Line );

			base.ReadXML( info );
			// Rebuilds the polygon so it matches the Length, Width, Tail and Style just loaded.
			UpdateNeedleShape();
		}

		/// <summary>
		/// Builds the polygon as flat x,y pairs, with x across the needle, the tip at (0, _length)
		/// and the tail at y = -_tail. For Needle style with width 0.1, length 0.65 and tail 0, the
		/// points are (-0.1,0), (0,0.65) and (0.1,0), so the base is twice _width wide.
		/// </summary>
		private void UpdateNeedleShape()
		{
			switch ( _style )
			{
				// A shaft 0.25 width each side runs to three quarters of the length, then flares
				// to 0.5 width and meets the tip. With width 0.1 and length 0.65, the shaft is
				// ±0.025 up to y 0.4875, the flare is ±0.05 and the tip is at 0.65.
				case NeedleStyle.CircleEnd :
				{
					float[] v = new float[]
					{ 
						-_width*0.25f,	-_tail,
						-_width*0.25f,	_length*0.75f,
						-_width*0.5f ,	_length*0.75f,
						0			 ,	_length, 
						_width*0.5f  ,	_length*0.75f,
						_width*0.25f ,	_length*0.75f,
						_width*0.25f ,	-_tail
					};

					SetShape( v );
				}
					break;

				case NeedleStyle.Needle :
				{
					float[] v = new float[]
					{ 
						-_width	,	-_tail,
						0		,	_length, 
						_width	,	-_tail
					};

					SetShape( v );
				}
					break;

				// Like CircleEnd, but the shaft narrows straight to the tip from three quarters of
				// the length, with no flare.
				case NeedleStyle.Line :
				{
					float[] v = new float[]
					{ 
						-_width*0.25f	,	-_tail,
						-_width*0.25f	,	_length*0.75f,
						0				,	_length, 
						_width*0.25f	,	_length*0.75f,
						_width*0.25f	,	-_tail
					};

					SetShape( v );
				}
					break;

			}

			// Runs for every style, including one that matches no case, in which case the previous
			// polygon is kept.
			StaticUpdate();
		}

		public override void Dispose()
		{
			base.Dispose ();
		}		
		
		[Description("Occurs every time the control's value changes while the mouse button is down.")]
		[Category("Action")]
		public event EventHandler Turn;

		[Description("Occurs every time the mouse button is released when using the mouse to alter the value of the control.")]
		[Category("Action")]
		public event EventHandler Change;

		internal void FireChange( EventArgs e )
		{
			if ( Change != null )
				Change( this, e );
		}

		internal void FireTurn( EventArgs e )
		{
			if ( Turn != null )
				Turn( this, e );
		}

		#region Properties
		private void ResetProperties()
		{
			_value			= 0.0;
			_clip			= false;
			_snap			= false;
			_length			= 0.65f;
			_largeStep		= 1.0;
			_smallStep		= 0.1;
			_snapIncrement	= 1.0;
			_backColor		= Color.Black;
			_width			= 0.1f;
			_tail			= 0f;
			_style			= NeedleStyle.Needle;
			_visible		= true;
			_mouseControl	= false;
			_keyboardInput	= false;
		}

		/// <summary>
		/// 0 means Value was never set, 1 means IsValueNegative was set true before Value, and 2
		/// means Value has been set at least once.
		/// </summary>
		int _isValueNegative = 0;

		[Description("The value of the needle.")]
		[DefaultValue(0.0)]
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Bindable(true)]
		public double Value
		{
			get
			{
				return _value;
			}
			set
			{
				// When the designer applies IsValueNegative = true before Value, the positive
				// number written afterwards is negated. For example, IsValueNegative true followed
				// by Value 5 stores -5. This applies only before the first Value set, because the
				// flag then becomes 2.
				if ( _isValueNegative == 1 && value > 0 )
					value = - value;

				_isValueNegative = 2;
				// Math.Round uses banker's rounding here. With an increment of 0.5, 1.3 gives
				// Round(2.6) = 3, so 1.5. With an increment of 1, 2.5 gives 2. A zero
				// SnapIncrement always yields NaN.
				_value			= _snap ? Math.Round(value / _snapIncrement) * _snapIncrement : value;

				// Change fires on every assignment, even when the value is unchanged.
				FireChange(new EventArgs());
				StaticUpdate();
				DynamicUpdate();
			}
		}

		[DefaultValue(false)]
		[Description("Design-time property used to overcome .NET inability to properly persist negative real values at design time.")]
		[Browsable(false)]
		public bool IsValueNegative
		{
			get
			{
				// Reports the sign of the stored value, not the _isValueNegative flag.
				return _value < 0;
			}
			set
			{
				// Once Value has been set, true negates a positive value, and false never turns a
				// negative value back to positive.
				if ( _isValueNegative == 2 )
				{
					if ( value && _value > 0 )
						_value = -_value;
				}
				else
				{
					// Before Value is set, true only records the request for the Value setter, and
					// false is ignored.
					if ( value )
						_isValueNegative = 1;
				}
			}
		}

		[Description("Indicates whether the Value will be rounded off to the nearest multiple of SnapIncrement.")]
		[DefaultValue(false)]
		public bool Snap
		{
			get
			{
				return _snap;
			}
			set
			{
				_snap = value;
				// Reassigning the current value applies the new snap setting at once and also
				// raises Change. Turning Snap off keeps the value that was already rounded.
				Value = _value;
				DynamicUpdate();
			}
		}

		[Description("Determines the small step value for arrow key movement of the needle.")]
		[DefaultValue(0.1)]
		public double SmallStep
		{
			get
			{
				return _smallStep;
			}
			set
			{
				// A negative step is clamped to 0.
				if ( value < 0 )
					value = 0;
				_smallStep		= value;
				StaticUpdate();
			}
		}

		[Description("Determines the large step value for arrow key movement of the needle.")]
		[DefaultValue(0.1)]
		public double LargeStep
		{
			get
			{
				return _largeStep;
			}
			set
			{
				if ( value < 0 )
					value = 0;
				_largeStep		= value;
				StaticUpdate();
			}
		}

		[Description("The incremental change allowed by the Value when Snap is set to true.")]
		[DefaultValue(0.1)]
		public double SnapIncrement
		{
			get
			{
				return _snapIncrement;
			}
			set
			{
				// Not validated; see the Value setter for what a zero increment does.
				_snapIncrement	= value;
				StaticUpdate();
			}
		}

		[Description("Determines whether the Value is limited by the MaxValue and MinValue of the scale.")]
		[DefaultValue(false)]
		public bool Clip
		{
			get
			{
				return _clip;
			}
			set
			{
				_clip = value;
				// Clipping takes effect in OnPaint, which then overwrites the stored value with
				// the bound.
				DynamicUpdate();
			}
		}

		[Description("The length of the Needle")]
		[DefaultValue(0.65f)]
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float Length
		{
			get
			{
				return _length;
			}
			set
			{
				if ( value < 0 )
					value = 0;

				// A negative length is clamped to 0, and the shape is rebuilt only when the length
				// actually changes.
				if ( _length != value )
				{
					_length = value;
					UpdateNeedleShape();
					DynamicUpdate();
				}
			}
		}

		[Description("The width of the Needle")]
		[DefaultValue(0.1f)]
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float Width
		{
			get
			{
				return _width;
			}
			set
			{
				// A negative width is ignored and the old width kept, whereas Length clamps a
				// negative value to 0.
				if ( value >= 0 )
				{
					_width = value;
					UpdateNeedleShape();
					DynamicUpdate();
				}
			}
		}

		[Description("The tail of the Needle")]
		[DefaultValue(0f)]
		[Editor(typeof(FlashTrackBarValueEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float Tail
		{
			get
			{
				return _tail;
			}
			set
			{
				if ( value >= 0 )
				{
					_tail = value;
					UpdateNeedleShape();
					DynamicUpdate();
				}
			}
		}

		[Description("The shape of the needle")]
		[DefaultValue(NeedleStyle.Needle)]
		public NeedleStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				// The shape is rebuilt even when the style is unchanged.
				_style = value;
				UpdateNeedleShape();
				DynamicUpdate();
			}
		}

		[Description("Determines whether this needle is visible.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return _visible;
			}
			set
			{
				_visible = value;
				DynamicUpdate();
			}
		}

		[Description("Enables mouse input for a needle value.")]
		[DefaultValue(false)]
		public bool MouseControl
		{
			get
			{
				return _mouseControl;
			}
			set
			{
				// Only stored here; no member in this class reads it.
				_mouseControl = value;
			}
		}

		[Description("Enables keyboard input for a needle value.")]
		[DefaultValue(false)]
		public bool KeyboardInput
		{
			get
			{
				return _keyboardInput;
			}
			set
			{
				_keyboardInput = value;
			}
		}

		#endregion

		#region BackColor

		[Description("The background color used to render this object.")]
		[DefaultValue(typeof(Color),"Black")]
		[Category("Appearance")]
		public Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				if ( _backColor != value )
				{
					// The inherited _rebuild flag is set only when the color actually changes.
					_rebuild   = true;
					_backColor = value;
					StaticUpdate();
				}
			}
		}

		#endregion

		protected internal override void OnPaint(Graphics g)
		{
			if ( _visible )
			{
				// On a log scale, a value below MinValue is raised to MinValue even when Clip is
				// off. This writes _value directly, without raising Change.
				if ( _scale.LogScale )
				{
					if ( _value < _scale.MinValue )
						_value = _scale.MinValue;
				}

				if( _clip )
				{
					if ( _value < _scale.MinValue )
						_value = _scale.MinValue;
					else if ( _value > _scale.MaxValue )
						_value = _scale.MaxValue;
				}

				// The value is mapped to a scale position, and the shape is Reset and then rotated
				// by the negated position on every paint.
				float position = _scale.GetPosition( _value );

				Reset();
				Rotate(-position );

				base.OnPaint(g);
			}
		}

		// according to the specified context this function can
		// alter the look and feel of the flashtrackbar
		void IFlashTrackInfo.Configure(string context, FlashTrackBar bar)
		{
			// These defaults apply to every context; a context that matches no branch keeps an
			// absolute range of 0 to 10.
			bar.Min = 0;
			bar.Max = 10;
			
			bar.ShowGradient		= true;
			bar.ShowPercentage		= false;
			bar.ShowValue			= true;
			bar.UsesRelativeScale	= false;

			if ( context == "Width" )
			{
				bar.Min					= 0.01;
				bar.Max					= 1.25;
				bar.UsesRelativeScale	= true;
			}
			else if ( context == "Value" )
			{
				// Uses the scale's absolute bounds, unlike the relative ranges used for shape
				// sizes.
				bar.Min = _scale.MinValue;
				bar.Max	= _scale.MaxValue;
			}
			else if ( context == "Length" )
			{
				bar.Min					= 0;
				bar.Max					= 1.5;
				bar.UsesRelativeScale	= true;
			}
			else if ( context == "Tail" )
			{
				bar.Min					= 0;
				bar.Max					= 1;
				bar.UsesRelativeScale	= true;
			}
		}
	}

	public class NeedleSerializer : CodeDomSerializer 
	{
		/// <summary>
		/// Deserialization is passed straight to the serializer registered for Needle's base type.
		/// </summary>
		public override object Deserialize(IDesignerSerializationManager manager, 
			object codeDomObject) 
		{
			CodeDomSerializer baseClassSerializer =
				(CodeDomSerializer)manager.GetSerializer(typeof(Needle).BaseType,
				typeof(CodeDomSerializer));
			return baseClassSerializer.Deserialize(manager, codeDomObject);
		}

		public override object Serialize(IDesignerSerializationManager manager, 
			object value) 
		{
			CodeDomSerializer baseClassSerializer =
				(CodeDomSerializer)manager.GetSerializer(typeof(Needle).BaseType,
				typeof(CodeDomSerializer));
			object codeObject = baseClassSerializer.Serialize(manager, value);

			// Width, Length, Value and Tail are marked Hidden for designer serialization, so they
			// are added here explicitly. This happens only when the base serializer returns a
			// statement collection.
			if (codeObject is CodeStatementCollection) 
			{
				CodeStatementCollection statements = (CodeStatementCollection)codeObject;
				PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value);
				this.SerializeProperty(manager, statements, value, props.Find("Width", true));
				this.SerializeProperty(manager, statements, value, props.Find("Length", true));
				this.SerializeProperty(manager, statements, value, props.Find("Value", true));
				this.SerializeProperty(manager, statements, value, props.Find("Tail", true));
			}
			return codeObject;
		}
	}

}
