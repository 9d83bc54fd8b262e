/*
 * Draws a text centred on a point given in the control's units. CaptionCollection holds the
 * captions on the control itself, without a scale. The Text, colour and size setters ask for a
 * static repaint, and so does a change to the Position point through its Updated event. WriteXML
 * and ReadXML store the position as a PointF and copy it back into the existing PointFF.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// A text centred on a position of the control.
	/// </summary>
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	public class Caption : BaseCollectionObject
	{
		private string _text = "";
		private PointFF _position = new PointFF(0f, 0f);
		private Color _foreColor = Color.Black;
		private float _fontSize = 0.12f;

		public Caption()
		{
			// Subscribes once to the one PointFF this caption keeps. Position setting and reading
			// copy coordinates into that point, so the subscription stays valid.
			_position.Updated += OnUpdated;
		}

		// Drawn upright in pixels at the point that the position maps to.
		protected internal override void OnPaint(Graphics g)
		{
			if(_text.Length == 0)
				return;
			Matrix old = g.Transform;
			// Maps the position into pixels, then resets the transform so the text is not mirrored
			// by the Y flip.
			PointF[] at = { new PointF(_position.X, _position.Y) };
			old.TransformPoints(at);
			g.ResetTransform();
			// Elements[0] is the X scale, in pixels per unit. A 300-pixel square gives 150 pixels
			// per unit, so a FontSize of 0.12 gives an 18-pixel font.
			using(Font font = new Font(FontFamily.GenericSansSerif, _fontSize * Math.Abs(old.Elements[0]), GraphicsUnit.Pixel))
			using(SolidBrush brush = new SolidBrush(_foreColor))
			using(StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				g.DrawString(_text, font, brush, at[0], format);
			}
			// Restores the units for the objects painted after this one.
			g.Transform = old;
		}

		[Description("The text shown.")]
		[DefaultValue("")]
		public string Text
		{
			get { return _text; }
			// Null is stored as empty, which OnPaint skips.
			set { _text = value ?? ""; StaticUpdate(); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The centre of the text.")]
		public PointFF Position
		{
			get { return _position; }
			set
			{
				_position.X = value.X;
				_position.Y = value.Y;
			}
		}

		[Category("Appearance")]
		[Description("The color of the text.")]
		[DefaultValue(typeof(Color), "Black")]
		public Color ForeColor
		{
			get { return _foreColor; }
			set { _foreColor = value; StaticUpdate(); }
		}

		[Category("Appearance")]
		[Description("The height of the text, in the units of the control (1 is half its size).")]
		[DefaultValue(0.12f)]
		public float FontSize
		{
			get { return _fontSize; }
			set { _fontSize = value; StaticUpdate(); }
		}

		protected override void WriteXML(XMLPersist info)
		{
			info.AddValue("Text", _text, "");
			info.AddValue("Position", new PointF(_position.X, _position.Y), new PointF(0f, 0f));
			info.AddValue("ForeColor", _foreColor, Color.Black);
			info.AddValue("FontSize", _fontSize, 0.12f);
		}

		protected override void ReadXML(XMLPersist info)
		{
			PointF position = new PointF(0f, 0f);
			info.GetValue("Text", ref _text, "");
			info.GetValue("Position", ref position, new PointF(0f, 0f));
			info.GetValue("ForeColor", ref _foreColor, Color.Black);
			info.GetValue("FontSize", ref _fontSize, 0.12f);
			_position.X = position.X;
			_position.Y = position.Y;
		}

		private void OnUpdated(object sender, EventArgs e)
		{
			StaticUpdate();
		}
	}

	[ToolboxItem(false)]
	public class CaptionCollection : BaseCollection
	{
		/// <summary>
		/// Uses the constructor without a scale, so _parentScale stays null.
		/// </summary>
		public CaptionCollection(IBaseControl control)
			: base(control)
		{
			_name = "Captions";
			_rootChildName = "Caption";
		}

		[Description("Creates a new Caption instance and adds it to the CaptionCollection.")]
		public Caption Create()
		{
			Caption caption = new Caption();
			Add(caption);
			return caption;
		}

		[Description("Adds an existing Caption object to the collection.")]
		public int Add(Caption caption)
		{
			return AddItem(caption);
		}

		protected override IBaseObject CreateObject()
		{
			return Create();
		}

		protected override int Add(object o)
		{
			return Add((Caption)o);
		}

		protected override bool CanPaste(object pasteobject)
		{
			return pasteobject is Caption;
		}
	}
}
