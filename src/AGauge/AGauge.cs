/*
 * Implements an angular gauge control that draws scales, annulars, ticks, captions and needles,
 * and lets the user move needles with the mouse, the wheel or the keyboard. Painting runs in two
 * passes: OnPaintStatic draws the background, scale faces, annulars, ticks and captions and stores
 * the transform each scale leaves behind, and OnPaintDynamic reuses those stored transforms to
 * draw only the needles. A left press picks the nearest mouse-controlled needle and sets
 * _mouseCapture; captured moves update that needle and fire Turn, and the release sets its final
 * value and fires Change. Pointer angles are fitted into the scale's start-to-stop arc before
 * being turned into values, and _startAngle carries the last angle from one mouse step to the
 * next.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using GALDALOR.Instruments.Common;

namespace GALDALOR.Instruments.AGauge
{
	/// <summary>
	/// The AngularGauge control.
	/// </summary>
	[
	Description("Angular Gauge .NET Component"),
	Designer(typeof(AGaugeDesigner)),
	DefaultEvent("Turn"),
	Serializable, ToolboxBitmap(typeof(AGauge)),
	DesignerSerializer(typeof(AGaugeSerializer), typeof(CodeDomSerializer)),
	LicenseProvider(typeof(BaseLicenseProvider))
	]
	public class AGauge : BaseControl, IUsesImages, ISupportInitialize
	{
		/// <summary>
		/// True until the first static paint. If the control has no scales at that point, one scale
		/// is created and Create is called on its needles and ticks, once only.
		/// </summary>
		private bool _firstPass;
		/// <summary>
		/// Set by a left press that found a needle and cleared on left release. Mouse moves change
		/// the needle only while this is set.
		/// </summary>
		private bool _mouseCapture;
		private ImageCollection _images;
		private AngularScaleCollection _scales;
		/// <summary>
		/// Scale that owns the selected needle. Keyboard handling takes MinValue, MaxValue and the
		/// arc limits from it.
		/// </summary>
		private AngularScale _angularScale;
		/// <summary>
		/// Needle that is driven by mouse, wheel and keys. It stays selected after the release, so
		/// later wheel and key input still act on it.
		/// </summary>
		private Needle _selectedNeedle;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Activates the AngularGauge control.
		/// </summary>
		public AGauge()
			:base(BackgroundScale.Circle, false)
		{
			base.RefreshRate = 30; 
			// The scales collection is given this control as its owner.
			this._scales = new AngularScaleCollection(this);
			_firstPass = true;

			this.components = new System.ComponentModel.Container();
		}

		public override System.Type GetBaseControlType()
		{
			return typeof(AGauge);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The Turn event fires every time the control's value changes while 
		/// the mouse button is down.
		/// </summary>
		[
		Category("Action"),
		Description("The Turn event fires every time the control's value changes while the mouse button is down.")
		]
		public event System.EventHandler Turn;

		/// <summary>
		/// The Change event fires every time the mouse button is released when using the mouse 
		/// to alter the value of the control.
		/// </summary>
		[
		Category("Action"),
		Description("The Change event fires every time the mouse button is released when using the mouse to alter the value of the control.")
		]
		public event System.EventHandler Change;
		/// <summary>
		/// Raised only from OnLButtonUp, once for each completed press-and-release.
		/// </summary>
		internal void FireChange(EventArgs e)
		{
			if (Change != null)
				Change(this, e);
		}
		/// <summary>
		/// Raised on each captured mouse move, on each wheel event that reaches a mouse-controlled
		/// needle, and on each handled navigation key.
		/// </summary>
		internal void FireTurn(EventArgs e)
		{
			if (Turn != null)
				Turn(this, e);
		}

		/// <summary>
		/// Captions and scales are stored under fixed keys, and ReadXML must use the same keys.
		/// </summary>
		protected override void WriteXML(XMLPersist info)
		{
			info.AddValue("Captions", this._captions);
			info.AddValue("Scales", this._scales);
		}

		protected override void ReadXML(XMLPersist info)
		{
			// The existing Captions and Scales collections are passed as the targets to read into.
			info.GetValue("Captions", this.Captions);
			info.GetValue("Scales", this.Scales);
		}

		protected override void OnPaintStatic(Graphics g)
		{
			
			// The default set is created only when the control reaches its first paint with no
			// scales, so a loaded or designed gauge keeps its own scales.
			if(this._firstPass && this._scales.Count == 0)
			{
				this._scales.Create();
				this._scales[0].Needles.Create();
				this._scales[0].Ticks.Create();
				this._firstPass = false;
			}

			// The background is drawn first so that everything else lies on top of it.
			this._background.OnPaint(g,this.Bounds);

			g.SmoothingMode = this.SmoothingMode;
			// A scale's OnPaint may leave g.Transform changed. The original is saved so that each
			// scale starts from the same transform.
			System.Drawing.Drawing2D.Matrix old = g.Transform;
			
			foreach(AngularScale s in this._scales) 
			{
				if(s.Visible) 
				{
					s.OnPaint(g);
					s.Annulars.OnPaint(g);

					// The transform left by the scale is stored for the ticks loop below and for
					// the needles in OnPaintDynamic. An invisible scale keeps whatever Transform
					// it had before.
					s.Transform = g.Transform;
					g.Transform = old;
				}
			}
			
			// Ticks are drawn in a second loop so that they sit above every scale's face and
			// annulars, not just above their own scale's.
			foreach(AngularScale s in this._scales) 
			{
				if(s.Visible) 
				{
					g.Transform = s.Transform;
					s.Ticks.OnPaint(g);
				}
			}

			// The original transform is restored so that captions are drawn in control
			// coordinates.
			g.Transform = old;
			this._captions.OnPaint(g);
			g.Transform = old;
		}

		protected override void OnPaintDynamic(Graphics g)
		{
			// Needles use the Transform that OnPaintStatic stored for each scale, so a scale must
			// be painted statically before its needles can be placed.
			System.Drawing.Drawing2D.Matrix old = g.Transform;
			foreach(AngularScale s in this._scales) 
			{
				if(s.Visible) 
				{
					g.Transform = s.Transform;
					s.Needles.OnPaint(g);
				}
			}

			g.Transform = old;
		}
		
		/// <summary>
		/// The background color.
		/// </summary>
		[
		Category("Appearance"),
		DefaultValue(typeof(Color), "Control"),
		Description("The background color.")
		]
		public Color BackColor 
		{
			// Passes through to the background object, as do the border properties below.
			get { return this._background.BackColor;}
			set { this._background.BackColor = value;}
		}

		// the image object
		[
		Category("Appearance"),
		Description("The image object used to render the background of the control."),
		Editor(typeof(IconDropDownParent), typeof(System.Drawing.Design.UITypeEditor)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public ImageWrapper BackPicture 
		{
			get { return _background.BackPicture;}
		}

		/// <summary>
		/// The line style used to render the outline of this object.
		/// </summary>
		[
		Category("Appearance"),
		Description("The line style used to render the outline of this object."),
		DefaultValue(BevelTypeEnum.None)
		]
		public BevelTypeEnum BorderType 
		{
			get { return this._background.BorderType;}
			set { this._background.BorderType = value;}
		}

		/// <summary>
		/// The line width used to render the outline of this object.
		/// </summary>
		[
		Category("Appearance"),
		Description("The line width used to render the outline of this object."),
		DefaultValue(2)
		]
		public int BorderWidth 
		{
			get { return this._background.BorderWidth;}
			set { this._background.BorderWidth = value;}
		}

		/// <summary>
		/// The color of the outline of this object when BorderType is set to Solid.
		/// </summary>
		[
		Category("Appearance"),
		Description("The color of the outline of this object when BorderType is set to Solid."),
		DefaultValue(typeof(Color), "Black")
		]
		public Color BorderColor 
		{
			get { return this._background.BorderColor;}
			set { this._background.BorderColor = value;}
		}

		/// <summary>
		/// The collection of caption objects.
		/// </summary>
		[
		Category("Collections"),
		Description("The collection of caption objects."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public CaptionCollection Captions { get { return this._captions;}}

		/// <summary>
		/// The ImageCollection component associated with this control.
		/// </summary>
		[
		Category("Collections"),
		Description("The ImageCollection component associated with this control."),
		DefaultValue(null)
		]
		public ImageCollection Images { 
			get{ return _images;}
			// Invalidates the control so that a newly assigned image collection is drawn.
			set{_images = value; this.Invalidate();}
		}

		/// <summary>
		/// The collection of Scale objects for this instrument.
		/// </summary>
		[
		Category("Collections"),
		Description("The collection of Scale objects for this instrument."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public AngularScaleCollection Scales { get { return this._scales;}}

		/// <summary>
		/// Fills the configuration dialog with the control, its scales, its captions and, when one
		/// is assigned, its image collection, and leaves nothing selected.
		/// </summary>
		protected override void ConfigureDialog(UIConfigDialog dlg)
		{
			dlg.AddObject(this,"Control");
			dlg.AddObject(this._scales);
			dlg.AddObject(this._captions);
			if(_images != null)
				dlg.AddObject(this._images);
			dlg.SetSelectedObject(null);
		}

		protected override void InitializeComponent()
		{
			this.Name = "AGauge";
			this.Size = new System.Drawing.Size(125, 125);
		}

		/// <summary>
		/// Returns the mouse-controlled needle whose drawn angle is closest to the pointer's angle
		/// on its scale, or null if no needle has MouseControl set. Distance wraps at 360 degrees:
		/// for a needle at 350 and a pointer at 10, |350-10| is 340, which becomes |340-360| = 20.
		/// Distance from the centre is ignored.
		/// </summary>
		private Needle GetNearestNeedle(int x, int y)
		{
			double minDistance = 10000;
			double distance    = 0;
			double position    = 0;
			float point_angle  = 0;
			Needle result      = null;

			foreach(AngularScale scale in this._scales)
			{
				point_angle = scale.GetAngleFromPoint(new PointF(x, y));

				foreach(Needle needle in scale.Needles)
				{
					if(needle.MouseControl)
					{
						position = scale.GetPosition(needle.Value);

						distance = System.Math.Abs(position - point_angle);
						if(distance > 180)
							distance = System.Math.Abs(distance - 360);

						if(distance < minDistance)
						{
							minDistance = distance;
							result      = needle;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Ends a drag. It does nothing unless a press captured a needle; otherwise it sets the
		/// needle from the release point, fitted into the arc, and fires Change.
		/// </summary>
		private void OnLButtonUp(int mouseX, int mouseY)
		{
			if(!_mouseCapture)
				return;

			_mouseCapture = false;
			if(_selectedNeedle != null)
			{
				AngularScale scale = (AngularScale) _selectedNeedle._scale;

				float point_angle   = scale.GetAngleFromPoint(new PointF(mouseX, mouseY));
				float scale_angle1  = scale.StartAngle;
				float scale_angle2  = scale.StopAngle;

				// Both the pointer angle and the stop angle are raised to at least the start
				// angle. Example: start 225, stop 135 and pointer 90 become stop 495 and pointer
				// 450, which lies inside the arc.
				if(point_angle < scale_angle1)
					point_angle += 360;

				if(scale_angle2 < scale_angle1)
					scale_angle2 += 360;

				// A pointer past the stop snaps to the nearer end, with the start compared one
				// turn up. Example: start 0, stop 270, pointer 300 gives |270-300| = 30 against
				// |360-300| = 60, so the pointer snaps to 270.
				if(point_angle > scale_angle2)
				{
					// Closer to start angle...
					if(System.Math.Abs(scale_angle2 - point_angle) < System.Math.Abs((scale_angle1 + 360) - point_angle))
						point_angle = scale_angle2;
					else
						point_angle = scale_angle1;
				}

				// Reached only if adding 360 above still left the angle below the start. The angle
				// snaps to the nearer end, with the stop compared one turn down.
				if(point_angle < scale_angle1)
				{
					if(System.Math.Abs(scale_angle2 - 360 - point_angle) < System.Math.Abs(scale_angle1 - point_angle))
						point_angle = scale_angle2;						
					else
						point_angle = scale_angle1;
				}

				if(scale_angle1 == scale_angle2)
					scale_angle2 = scale_angle2 + 1;

				// If the angle differs by more than 200 degrees from the last recorded angle, it
				// is moved a full turn toward it. Example: _startAngle 10 and pointer 350 give a
				// difference of 340, so the pointer becomes -10.
				if(System.Math.Abs(this._startAngle - point_angle) > 200)
				{
						if(point_angle > 0)
							point_angle -= 360;
						else
							point_angle += 360;
				}

				switch(scale.Direction)
				{
				case (RotationDirectionEnum.Clockwise) :
					_selectedNeedle.Value = scale.GetValueFromAngle(point_angle);
					break;

				case (RotationDirectionEnum.Counterclockwise) :
					_selectedNeedle.Value = scale.GetValueFromAngle(point_angle);
					break;
				}

				// The final value is clamped to the scale's MinValue and MaxValue.
				if(_selectedNeedle.Value < scale.MinValue)
					_selectedNeedle.Value = scale.MinValue;
				if(_selectedNeedle.Value > scale.MaxValue)
					_selectedNeedle.Value = scale.MaxValue;

				this.Invalidate();

				// Change fires only after the final value is set and a repaint has been requested.
				this.FireChange(new EventArgs());
			}
		}

		/// <summary>
		/// Selects the nearest mouse-controlled needle and moves it straight to the pressed point's
		/// angle, fitted into the arc by the same rules as on release. With no such needle, no
		/// capture starts and _selectedNeedle becomes null.
		/// </summary>
		private void OnLButtonDown(int mouseX, int mouseY)
		{
			_selectedNeedle = GetNearestNeedle(mouseX, mouseY);
			if(_selectedNeedle != null)
			{
				_mouseCapture      = true;
				AngularScale scale = (AngularScale) _selectedNeedle._scale;
				this._angularScale = scale;

				float point_angle   = scale.GetAngleFromPoint(new PointF(mouseX, mouseY));
				float scale_angle1 = scale.StartAngle;
				float scale_angle2 = scale.StopAngle;

				if(point_angle < scale_angle1)
					point_angle += 360;

				if(scale_angle2 < scale_angle1)
					scale_angle2 += 360;

				if(point_angle > scale_angle2)
				{
					// Closer to start angle...
					if(System.Math.Abs(scale_angle2 - point_angle) < System.Math.Abs((scale_angle1 + 360) - point_angle))
						point_angle = scale_angle2;
					else
						point_angle = scale_angle1;
				}

				if(point_angle < scale_angle1)
				{
					if(System.Math.Abs((scale_angle2 - 360) - point_angle) < System.Math.Abs(scale_angle1 - point_angle))
						point_angle = scale_angle2;						
					else
						point_angle = scale_angle1;
				}

				if(scale_angle1 == scale_angle2)
					scale_angle2 = scale_angle2 + 1;

				switch(scale.Direction)
				{
				case (RotationDirectionEnum.Clockwise) :
					_selectedNeedle.Value = scale.GetValueFromAngle(point_angle);
					break;

				case (RotationDirectionEnum.Counterclockwise) :
					_selectedNeedle.Value = scale.GetValueFromAngle(point_angle);
					break;
				}

				this.Invalidate();

				// Recorded as the reference for the 200-degree check in the moves and the release
				// that follow.
				this._startAngle = point_angle;
				this._startValue = _selectedNeedle.Value;
			}
		}

		/// <summary>
		/// Applies the same normalisation as press and release, and adds wrap-around for a scale
		/// that spans a full circle.
		/// </summary>
		private void OnMouseMoveLButton(int mouseX, int mouseY)
		{
			if(_mouseCapture && _selectedNeedle != null)
			{
				AngularScale scale = (AngularScale) _selectedNeedle._scale;

				float point_angle   = scale.GetAngleFromPoint(new PointF(mouseX, mouseY));
				float scale_angle1 = scale.StartAngle;
				float scale_angle2 = scale.StopAngle;

				if(point_angle < scale_angle1)
					point_angle += 360;

				if(scale_angle2 < scale_angle1)
					scale_angle2 += 360;

				if(scale_angle1 == scale_angle2)
					scale_angle2 = scale_angle2 + 1;

				if(point_angle > scale_angle2)
				{
					// A stop within 2 degrees of a full turn past the start counts as a full
					// circle, and an angle past the stop wraps back one turn instead of snapping.
					// Example: start 0, stop 359 gives |359-360-0| = 1, so a pointer at 359.5
					// becomes -0.5.
					if(System.Math.Abs(scale_angle2 - 360 - scale_angle1) < 2)
					{
						point_angle = point_angle - 360;
					}
					else
					{
						// Closer to start angle...
						if(System.Math.Abs(scale_angle2 - point_angle) < System.Math.Abs((scale_angle1 + 360) - point_angle))
							point_angle = scale_angle2;
						else
							point_angle = scale_angle1;
					}
				}

				if(point_angle < scale_angle1)
				{
					if(System.Math.Abs(scale_angle2 - 360 - scale_angle1) < 2)
					{
						// On a full-circle scale, an angle below the start wraps up one turn
						// instead of snapping to an end.
						point_angle = point_angle + 360;
					}
					else
					{
						if(System.Math.Abs(scale_angle2 - 360 - point_angle) < System.Math.Abs(scale_angle1 - point_angle))
							point_angle = scale_angle2;						
						else
							point_angle = scale_angle1;
					}
				}
				
				if(System.Math.Abs(this._startAngle - point_angle) > 200)
				{
						if(point_angle > 0)
							point_angle -= 360;
						else
							point_angle += 360;
				}

				switch(scale.Direction)
				{
				case (RotationDirectionEnum.Clockwise) :
					_selectedNeedle.Value = scale.GetValueFromAngle(point_angle);
					break;

				case (RotationDirectionEnum.Counterclockwise) :
					_selectedNeedle.Value = scale.GetValueFromAngle(point_angle);
					break;
				}

				// On a full-circle scale, a value below MinValue wraps up by the range instead of
				// being clamped. Example: Min 0, Max 100, value -5 becomes 95. On other scales the
				// value is clamped.
				if(_selectedNeedle.Value < scale.MinValue)
				{
					if(System.Math.Abs(scale_angle2 - 360 - scale_angle1) < 2)
					{
						_selectedNeedle.Value += (scale.MaxValue - scale.MinValue);
					}
					else
					{
						_selectedNeedle.Value = scale.MinValue;
					}								
				}

				if(_selectedNeedle.Value > scale.MaxValue)
				{
					// On a full-circle scale, a value above MaxValue wraps down by the range.
					// Example: Min 0, Max 100, value 105 becomes 5.
					if(System.Math.Abs(scale_angle2 - 360 - scale_angle1) < 2)
					{
						_selectedNeedle.Value -= (scale.MaxValue - scale.MinValue);
					}
					else
					{
						_selectedNeedle.Value = scale.MaxValue;
					}

				}

				// Recorded so that the next move is compared with this step rather than with the
				// press point.
				this._startAngle     = point_angle;
				this._startValue     = _selectedNeedle.Value;

				this.Invalidate();

				this.FireTurn(new EventArgs());
			}
		}	

		/// <summary>
		/// Sets the selected angular scale and nearest needle object to this cursor position.
		/// </summary>
		/// <param name="x">Cursor x-coordinate.</param>
		/// <param name="y">Cursor y-coordinate.</param>
		private void SetSelectedObjects(int x, int y)
		{
			// Unlike GetNearestNeedle, this considers every needle whatever its MouseControl
			// setting, and it also records the scale. Callers pass (0,0), so the choice depends on
			// the angle each scale reports for that corner point.
			double minDistance = 10000;
			double distance    = 0;
			double position    = 0;
			float point_angle  = 0;
			
			foreach(AngularScale scale in this._scales)
			{
				point_angle = scale.GetAngleFromPoint(new PointF(x, y));

				foreach(Needle needle in scale.Needles)
				{
					position = scale.GetPosition(needle.Value);

					distance = System.Math.Abs(position - point_angle);
					if(distance > 180)
						distance = System.Math.Abs(distance - 360);

					if(distance < minDistance)
					{
						minDistance = distance;
						this._selectedNeedle = needle;
						this._angularScale = scale;
					}
				}
			}
		}

		protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
		{
			// A wheel delta of 120 gives move = 120/360 = 0.333, and multiplied by 3 that changes
			// the value by one SnapIncrement per notch.
			float move = e.Delta / 360.0f;
			// With no needle selected yet, one is chosen with SetSelectedObjects(0,0).
			if(this._selectedNeedle == null)		
				this.SetSelectedObjects(0,0);

			if(this._selectedNeedle != null && this._selectedNeedle.MouseControl)
			{
				this._selectedNeedle.Value += this._selectedNeedle.SnapIncrement * 3 * move;
				FireTurn(new EventArgs());
			}
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			// Only navigation keys accepted by IsInputKey are handled. For other keys,
			// base.OnKeyDown is not called.
			if(IsInputKey(e.KeyData))
			{
				base.OnKeyDown(e);

				if(this._selectedNeedle == null)		
					this.SetSelectedObjects(0,0);

				if(this._selectedNeedle != null && this._selectedNeedle.KeyboardInput)
				{
					switch(e.KeyCode)
					{
						// Home and End take their limits from _angularScale, which is set by a
						// press or by SetSelectedObjects along with the needle.
						case Keys.Home:
							this._selectedNeedle.Value = this._angularScale.MinValue;
							break;
				
						case Keys.End:
							this._selectedNeedle.Value = this._angularScale.MaxValue;
							break;
				
						case Keys.Left:
						case Keys.Down:
							this._selectedNeedle.Value -= this._selectedNeedle.SmallStep;
							break;
				
						case Keys.Right:
						case Keys.Up:
							this._selectedNeedle.Value += this._selectedNeedle.SmallStep;
							break;
				
						case Keys.PageUp:
							this._selectedNeedle.Value += this._selectedNeedle.LargeStep;
							break;
				
						case Keys.PageDown:
							this._selectedNeedle.Value -= this._selectedNeedle.LargeStep;
							break;
					}
				
					// After the step, the new value's angle is checked against the arc. If it lies
					// outside, the value is replaced with the value of the nearer end, using the
					// same rule as for the mouse.
					float scale_angle1 = this._angularScale.StartAngle;
					float scale_angle2 = this._angularScale.StopAngle;
					
					float point_angle = this._angularScale.GetPosition(this._selectedNeedle.Value);

					if(point_angle < scale_angle1)
						point_angle += 360;

					if(scale_angle2 < scale_angle1)
						scale_angle2 += 360;

					if(point_angle > scale_angle2)
					{
						// Closer to start angle...
						if(System.Math.Abs(scale_angle2 - point_angle) < System.Math.Abs((scale_angle1 + 360) - point_angle))
							point_angle = scale_angle2;
						else
							point_angle = scale_angle1;
				
						this._selectedNeedle.Value = this._angularScale.GetValueFromAngle(point_angle);
					}
				
					if(point_angle < scale_angle1)
					{
						if(System.Math.Abs(scale_angle2 - 360 - point_angle) < System.Math.Abs(scale_angle1 - point_angle))
							point_angle = scale_angle2;						
						else
							point_angle = scale_angle1;
				
						this._selectedNeedle.Value = this._angularScale.GetValueFromAngle(point_angle);
					}

					// Turn fires for every handled key, even when the value has not changed.
					FireTurn(new EventArgs());
				}
			}
		}

		/// <summary>
		/// Marks the navigation keys as input keys, so that the control receives them instead of
		/// WinForms using them to move focus.
		/// </summary>
		protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
		{
			switch(keyData)
			{
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.End:
				case Keys.Home:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
					return true;
				default:
					return base.IsInputKey(keyData);
			}
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			switch(e.Button)
			{
				case MouseButtons.Left:
					this.OnLButtonDown(e.X, e.Y);
					break;
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			switch(e.Button)
			{
				case MouseButtons.Left:
					this.OnLButtonUp(e.X, e.Y);
					break;
			}
			
			base.OnMouseUp(e);
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			// Moves are forwarded only during a capture started by OnLButtonDown.
			if(this._mouseCapture)
			{
				switch(e.Button)
				{
					case MouseButtons.Left:
						this.OnMouseMoveLButton(e.X, e.Y);
						break;
				}
			}
			
			base.OnMouseMove(e);
		}

		/// <summary>
		/// Last normalised pointer angle from a press or move, used for the 200-degree check.
		/// </summary>
		float _startAngle;
		double _startValue;

		#region ISupportInitialize Members

		void ISupportInitialize.BeginInit()
		{
			BeginInit();
		}

		/// <summary>
		/// After designer initialisation, each scale is attached again to this control and
		/// collection. StaticUpdate is then called and the dirty flag is cleared, so the loaded
		/// state counts as unchanged.
		/// </summary>
		void ISupportInitialize.EndInit()
		{
			this.EndInit();

			foreach(AngularScale scale in this._scales)
				((IBaseCollectionObject)scale).Initialize(this, this._scales);

			this.StaticUpdate();
			this._dirty = false;
		}

		#endregion
	}
}
