using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// The base of the instruments. It paints a static layer, kept in a bitmap until StaticUpdate, and the
	/// dynamic layer over it, both with the origin at the centre, Y up and 1 unit = half the smaller side.
	/// </summary>
	public abstract class BaseControl : Control, IBaseControl
	{
		protected Background _background;
		protected CaptionCollection _captions;
		protected bool _dirty;
		private bool _stretch;
		private bool _initializing;
		private bool _staticDirty = true;
		private Bitmap _staticLayer;
		private Timer _refreshTimer = new Timer();
		private int _refreshRate = 30;
		private SmoothingMode _smoothingMode = SmoothingMode.AntiAlias;

		// stretch: false keeps one unit the same on both axes (a round gauge stays round).
		protected BaseControl(BackgroundScale scale, bool stretch)
		{
			_stretch = stretch;
			_background = new Background(this);
			_captions = new CaptionCollection(this);
			_refreshTimer.Interval = 1000 / _refreshRate;
			_refreshTimer.Tick += OnRefreshTimer;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			InitializeComponent();
		}

		[Category("Behavior")]
		[Description("The most times a second that the needles are redrawn.")]
		[DefaultValue(30)]
		public int RefreshRate
		{
			get { return _refreshRate; }
			set
			{
				_refreshRate = Math.Max(1, value);
				_refreshTimer.Interval = Math.Max(1, 1000 / _refreshRate);
			}
		}

		[Category("Appearance")]
		[Description("The smoothing mode used to render the control.")]
		[DefaultValue(SmoothingMode.AntiAlias)]
		public SmoothingMode SmoothingMode
		{
			get { return _smoothingMode; }
			set { _smoothingMode = value; StaticUpdate(); }
		}

		public virtual Type GetBaseControlType()
		{
			return GetType();
		}

		protected virtual void InitializeComponent()
		{
		}

		protected abstract void OnPaintStatic(Graphics g);
		protected abstract void OnPaintDynamic(Graphics g);
		protected abstract void WriteXML(XMLPersist info);
		protected abstract void ReadXML(XMLPersist info);

		protected virtual void ConfigureDialog(UIConfigDialog dlg)
		{
			dlg.AddObject(this, Name);
		}

		/// <summary>
		/// Shows the configuration dialog of the control.
		/// </summary>
		public void ShowConfigDialog()
		{
			using(UIConfigDialog dlg = new UIConfigDialog(this))
			{
				ConfigureDialog(dlg);
				dlg.ShowDialog();
			}
		}

		/// <summary>
		/// Saves the control and its objects to an XML file.
		/// </summary>
		public void SaveXML(string path)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement(GetBaseControlType().Name);
			doc.AppendChild(root);
			WriteXML(new XMLPersist(root));
			doc.Save(path);
		}

		/// <summary>
		/// Reads the control and its objects from an XML file written by SaveXML.
		/// </summary>
		public void LoadXML(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			if(doc.DocumentElement.Name != GetBaseControlType().Name)
				throw new ArgumentException("The file does not hold a " + GetBaseControlType().Name + ".", "path");
			ReadXML(new XMLPersist(doc.DocumentElement));
			StaticUpdate();
		}

		public void BeginInit()
		{
			_initializing = true;
		}

		public void EndInit()
		{
			_initializing = false;
			StaticUpdate();
		}

		public bool IsInitializing()
		{
			return _initializing;
		}

		public void StaticUpdate()
		{
			_staticDirty = true;
			Invalidate();
		}

		public void DynamicUpdate()
		{
			if(!_refreshTimer.Enabled)
				_refreshTimer.Start();
		}

		public void SetDirty(bool dirty)
		{
			_dirty = dirty;
		}

		private void OnRefreshTimer(object sender, EventArgs e)
		{
			_refreshTimer.Stop();
			Invalidate();
		}

		private void SetUnits(Graphics g)
		{
			float sx = ClientSize.Width / 2f;
			float sy = ClientSize.Height / 2f;
			if(!_stretch)
				sx = sy = Math.Min(sx, sy);
			g.TranslateTransform(ClientSize.Width / 2f, ClientSize.Height / 2f);
			g.ScaleTransform(sx, -sy);
			g.SmoothingMode = _smoothingMode;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Size size = ClientSize;
			if(size.Width <= 0 || size.Height <= 0)
				return;
			if(_staticDirty || _staticLayer == null || _staticLayer.Size != size)
			{
				if(_staticLayer != null)
					_staticLayer.Dispose();
				_staticLayer = new Bitmap(size.Width, size.Height);
				using(Graphics g = Graphics.FromImage(_staticLayer))
				{
					g.Clear(BackColor);
					SetUnits(g);
					OnPaintStatic(g);
				}
				_staticDirty = false;
			}
			e.Graphics.DrawImageUnscaled(_staticLayer, 0, 0);
			GraphicsState state = e.Graphics.Save();
			// libgdiplus would turn the clip with the transforms below and cut the needles.
			e.Graphics.ResetClip();
			SetUnits(e.Graphics);
			OnPaintDynamic(e.Graphics);
			e.Graphics.Restore(state);
			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				_refreshTimer.Dispose();
				if(_staticLayer != null)
					_staticLayer.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// The round background of a control: its fill, picture and outline.
	/// </summary>
	public class Background
	{
		private BaseControl _owner;
		private Color _backColor = SystemColors.Control;
		private ImageWrapper _backPicture;
		private BevelTypeEnum _borderType = BevelTypeEnum.None;
		private int _borderWidth = 2;
		private Color _borderColor = Color.Black;

		public Background(BaseControl owner)
		{
			_owner = owner;
			_backPicture = new ImageWrapper(owner);
		}

		[Description("The background color.")]
		[DefaultValue(typeof(Color), "Control")]
		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; _owner.StaticUpdate(); }
		}

		[Description("The image painted inside the background.")]
		public ImageWrapper BackPicture
		{
			get { return _backPicture; }
		}

		[Description("The line style of the outline.")]
		[DefaultValue(BevelTypeEnum.None)]
		public BevelTypeEnum BorderType
		{
			get { return _borderType; }
			set { _borderType = value; _owner.StaticUpdate(); }
		}

		[Description("The line width of the outline, in pixels.")]
		[DefaultValue(2)]
		public int BorderWidth
		{
			get { return _borderWidth; }
			set { _borderWidth = value; _owner.StaticUpdate(); }
		}

		[Description("The color of the outline.")]
		[DefaultValue(typeof(Color), "Black")]
		public Color BorderColor
		{
			get { return _borderColor; }
			set { _borderColor = value; _owner.StaticUpdate(); }
		}

		// g is in the control's units; only the size of bounds is used, to turn pixels into units.
		public void OnPaint(Graphics g, Rectangle bounds)
		{
			RectangleF circle = new RectangleF(-1f, -1f, 2f, 2f);
			using(SolidBrush brush = new SolidBrush(_backColor))
				g.FillEllipse(brush, circle);
			Image image = _backPicture.Image;
			if(image != null)
			{
				GraphicsState state = g.Save();
				using(GraphicsPath path = new GraphicsPath())
				{
					path.AddEllipse(circle);
					g.SetClip(path);
				}
				g.ScaleTransform(1f, -1f);
				g.DrawImage(image, circle);
				g.Restore(state);
			}
			if(_borderType == BevelTypeEnum.Solid)
			{
				float width = _borderWidth * 2f / Math.Min(bounds.Width, bounds.Height);
				using(Pen pen = new Pen(_borderColor, width))
					g.DrawEllipse(pen, -1f + width / 2, -1f + width / 2, 2f - width, 2f - width);
			}
		}
	}

	/// <summary>
	/// Grants a licence only for a key that the licence context holds for the type.
	/// </summary>
	public class BaseLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			string key = context == null ? null : context.GetSavedLicenseKey(type, null);
			if(key != null)
				return new KeyLicense(key);
			if(allowExceptions)
				throw new LicenseException(type, instance, "No licence key is held for " + type.Name + ".");
			return null;
		}

		private class KeyLicense : License
		{
			private string _key;

			public KeyLicense(string key)
			{
				_key = key;
			}

			public override string LicenseKey
			{
				get { return _key; }
			}

			public override void Dispose()
			{
			}
		}
	}

	/// <summary>
	/// The designer base of the instruments; ControlDesigner does its work.
	/// </summary>
	public class BaseDesigner : ControlDesigner
	{
	}
}
