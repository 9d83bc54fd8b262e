/*
 * Provides three pieces: an image list component, a wrapper that picks one image by index for an
 * owner implementing IUsesImages, and a designer editor that picks that index from a drawn list.
 * The wrapper stores no image. Image looks it up through the owner each time, giving null for -1,
 * an out-of-range index, or an owner without images. Setting Index asks the owner for a static
 * repaint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// A list of images that controls using IUsesImages paint from.
	/// </summary>
	public class ImageCollection : Component
	{
		private List<Image> _images = new List<Image>();

		[Description("The images of the collection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public List<Image> Images
		{
			get { return _images; }
		}
	}

	/// <summary>
	/// Which image of the owner's ImageCollection is used, and that image.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class ImageWrapper
	{
		private IBaseControl _owner;
		private int _index = -1;

		public ImageWrapper(IBaseControl owner)
		{
			_owner = owner;
		}

		[Description("The index of the image in the owner's ImageCollection; -1 for none.")]
		[DefaultValue(-1)]
		public int Index
		{
			get { return _index; }
			set { _index = value; _owner.StaticUpdate(); }
		}

		[Browsable(false)]
		public Image Image
		{
			get
			{
				IUsesImages owner = _owner as IUsesImages;
				ImageCollection images = owner == null ? null : owner.Images;
				// With three images, index 2 gives the third image and index 3 gives null.
				return images != null && _index >= 0 && _index < images.Images.Count ? images.Images[_index] : null;
			}
		}
	}

	/// <summary>
	/// Chooses an ImageWrapper's image from a list of the owner's images, in a small window: a property
	/// without a setter, as BackPicture is, can only be edited modally.
	/// </summary>
	public class IconDropDownParent : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			IUsesImages owner = context == null ? null : context.Instance as IUsesImages;
			ImageWrapper wrapper = value as ImageWrapper;
			// If the service, owner, images or wrapper is missing, the value is returned unchanged
			// and no window is shown.
			if(service == null || owner == null || owner.Images == null || wrapper == null)
				return value;
			using(Form form = new Form())
			using(ListBox list = new ListBox())
			{
				form.Text = "Images";
				form.ClientSize = new Size(200, 240);
				list.Dock = DockStyle.Fill;
				list.DrawMode = DrawMode.OwnerDrawFixed;
				list.ItemHeight = 36;
				list.Items.AddRange(owner.Images.Images.ToArray());
				// Preselects the current image when its index is within the list.
				list.SelectedIndex = wrapper.Index < list.Items.Count ? wrapper.Index : -1;
				list.DrawItem += DrawIcon;
				// A click sets OK, which closes the modal form, so the clicked row is the choice.
				// Closing the window any other way leaves Index unchanged.
				list.Click += delegate { form.DialogResult = DialogResult.OK; };
				form.Controls.Add(list);
				// Going through the wrapper's setter triggers the repaint. The same wrapper is
				// returned with its Index changed.
				if(service.ShowDialog(form) == DialogResult.OK)
					wrapper.Index = list.SelectedIndex;
			}
			return value;
		}

		private static void DrawIcon(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			if(e.Index >= 0)
			{
				// A square thumbnail 4 pixels smaller than the 36-pixel row, with its label to the
				// right.
				int size = e.Bounds.Height - 4;
				e.Graphics.DrawImage((Image)((ListBox)sender).Items[e.Index], e.Bounds.X + 2, e.Bounds.Y + 2, size, size);
				TextRenderer.DrawText(e.Graphics, "Image " + e.Index, e.Font, new Point(e.Bounds.X + size + 8, e.Bounds.Y + size / 2 - 4), e.ForeColor);
			}
			e.DrawFocusRectangle();
		}
	}
}
