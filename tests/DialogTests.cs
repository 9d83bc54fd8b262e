using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GALDALOR.Instruments.AGauge;
using GALDALOR.Instruments.Common;
using Xunit;

namespace AGauge.Tests
{
	public class DialogTests
	{
		// What a property grid hands an editor: the edited object and property, and a drop-down or dialog host.
		class Host : ITypeDescriptorContext, IWindowsFormsEditorService
		{
			public object Instance { get; set; }
			public PropertyDescriptor PropertyDescriptor { get; set; }
			public Func<Control, DialogResult> Show;
			public IContainer Container { get { return null; } }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }
			public object GetService(Type type) { return type == typeof(IWindowsFormsEditorService) ? this : null; }
			public void CloseDropDown() { }
			public void DropDownControl(Control control) { Show(control); }
			public DialogResult ShowDialog(Form dialog) { return Show(dialog); }

			public object Edit(System.Drawing.Design.UITypeEditor editor, object instance, string property)
			{
				Instance = instance;
				PropertyDescriptor = TypeDescriptor.GetProperties(instance)[property];
				return editor.EditValue(this, this, PropertyDescriptor.GetValue(instance));
			}
		}

		static T Find<T>(Control parent) where T : Control
		{
			foreach(Control c in parent.Controls)
			{
				T found = c as T ?? Find<T>(c);
				if(found != null)
					return found;
			}
			return null;
		}

		static void Click(Control dialog, string text)
		{
			foreach(Control panel in dialog.Controls)
				foreach(Control c in panel.Controls)
					if(c is Button && c.Text == text)
						((Button)c).PerformClick();
		}

		static TreeNode Node(TreeView tree, params string[] path)
		{
			TreeNodeCollection nodes = tree.Nodes;
			TreeNode node = null;
			foreach(string text in path)
			{
				node = nodes.Cast<TreeNode>().First(n => n.Text == text);
				nodes = node.Nodes;
			}
			return node;
		}

		[Fact]
		public void DialogShowsTheTreeAndAddsCutsAndPastesObjects()
		{
			var gauge = GaugeTests.NewGauge();
			AngularScale first = gauge.Scales.Create();
			first.Needles.Create();
			first.Ticks.Create();
			first.Annulars.Create();
			AngularScale second = gauge.Scales.Create();
			gauge.Captions.Create();
			bool ran = false;
			EventHandler idle = null;
			idle = delegate
			{
				Application.Idle -= idle;
				var dialog = Application.OpenForms.OfType<UIConfigDialog>().Single();
				TreeView tree = Find<TreeView>(dialog);
				PropertyGrid grid = Find<PropertyGrid>(dialog);
				Assert.Equal(new[] { "Control", "Scales", "Captions" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal(new[] { "Needles", "Annulars", "Ticks" }, Node(tree, "Scales", "Scale1").Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.NotNull(Node(tree, "Scales", "Scale1", "Annulars", "Annular1"));
				Assert.NotNull(Node(tree, "Captions", "Caption1"));

				tree.SelectedNode = Node(tree, "Scales", "Scale1", "Needles");
				Click(dialog, "Add");
				Needle added = first.Needles[1];
				Assert.Same(added, grid.SelectedObject);
				Assert.Equal("Needle2", tree.SelectedNode.Text);

				Click(dialog, "Cut");
				Assert.Equal(1, first.Needles.Count);
				Assert.Single(Node(tree, "Scales", "Scale1", "Needles").Nodes);
				tree.SelectedNode = Node(tree, "Scales", "Scale1", "Ticks");
				Click(dialog, "Paste");
				Assert.Equal(1, first.Ticks.Count);
				tree.SelectedNode = Node(tree, "Scales", "Scale2", "Needles");
				Click(dialog, "Paste");
				Assert.Same(added, second.Needles[0]);
				Assert.Same(second, added._scale);
				Assert.NotNull(Node(tree, "Scales", "Scale2", "Needles", "Needle2"));
				ran = true;
				dialog.Close();
			};
			Application.Idle += idle;
			gauge.ShowConfigDialog();
			Assert.True(ran);
		}

		[Fact]
		public void EditorsHandBackTheBarsValueInThePropertysType()
		{
			var gauge = GaugeTests.NewGauge();
			AngularScale scale = gauge.Scales.Create();
			scale.MinValue = -10;
			scale.MaxValue = 30;
			Needle needle = scale.Needles.Create();
			var host = new Host();
			host.Show = control =>
			{
				var bar = (FlashTrackBar)control;
				GaugeTests.Raise(bar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, bar.Width * 3 / 4, 5, 0));
				return DialogResult.OK;
			};
			object value = host.Edit(new FlashTrackBarValueEditor(), needle, "Value");
			Assert.Equal(20.0, value);
			value = host.Edit(new FlashTrackBarValueEditor(), needle, "Length");
			Assert.Equal(1.125f, value);

			host.Show = control =>
			{
				var bar = (Track2DBar)control;
				GaugeTests.Raise(bar, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, bar.Width / 4, bar.Height / 4, 0));
				return DialogResult.OK;
			};
			var point = (PointFF)host.Edit(new Track2DBarValueEditor(), scale, "Position");
			Assert.Equal(new PointF(-0.75f, 0.75f), new PointF(point.X, point.Y));
		}

		[Fact]
		public void BackPictureIsChosenFromTheImagesAndPaintedUpright()
		{
			var gauge = GaugeTests.NewGauge();
			var images = new ImageCollection();
			images.Images.Add(new Bitmap(8, 8));
			var picture = new Bitmap(20, 20);
			using(Graphics g = Graphics.FromImage(picture))
			{
				g.Clear(Color.Blue);
				g.FillRectangle(Brushes.Red, 0, 0, 20, 10);
			}
			images.Images.Add(picture);
			gauge.Images = images;
			var host = new Host();
			host.Show = control =>
			{
				var list = Find<ListBox>(control);
				Assert.Equal(2, list.Items.Count);
				list.SelectedIndex = 1;
				return DialogResult.OK;
			};
			host.Edit(new IconDropDownParent(), gauge, "BackPicture");
			Assert.Equal(1, gauge.BackPicture.Index);
			Bitmap bitmap = GaugeTests.Paint(gauge);
			Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(100, 40).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(100, 160).ToArgb());
			Assert.NotEqual(Color.Red.ToArgb(), bitmap.GetPixel(3, 3).ToArgb());
		}

		[Fact]
		public void BarsMapPixelsIntoTheirRange()
		{
			var bar = new FlashTrackBar();
			bar.Min = 2;
			bar.Max = 4;
			Assert.Equal(3, bar.ValueAt(bar.Width / 2));
			Assert.Equal(4, bar.ValueAt(bar.Width + 50));
			bar.Value = 9;
			Assert.Equal(4, bar.Value);
			bar.UsesRelativeScale = true;
			bar.Value = 9;
			Assert.Equal(new[] { 9.0, 9.0 }, new[] { bar.Value, bar.Max });

			var square = new Track2DBar();
			square.YMin = 1.5;
			square.YMax = -1.5;
			Assert.Equal(new PointF(1f, -1.5f), square.ValueAt(new Point(square.Width + 10, square.Height)));
		}
	}
}
