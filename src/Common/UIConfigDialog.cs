/*
 * Builds a form with an object tree on the left, a property grid filling the rest and a button row
 * at the bottom. Selecting a node shows its Tag in the grid, and each grid edit calls StaticUpdate
 * on the control. Each IBaseObject added as a node fills in its own children through
 * ConfigureTree, so the tree is built recursively. A cut object waits in _cut until it is pasted.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// The configuration dialog: a tree of the control's objects and a property grid for the selected one.
	/// Add makes a new object in the selected collection, Cut takes the selected object out, Paste puts it
	/// into the selected collection where that collection takes it.
	/// </summary>
	public class UIConfigDialog : Form
	{
		private BaseControl _control;
		private TreeView _tree = new TreeView();
		private PropertyGrid _grid = new PropertyGrid();
		private object _cut;

		public UIConfigDialog(BaseControl control)
		{
			_control = control;
			Text = "Configure " + control.Name;
			Size = new Size(640, 480);
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 34;
			AddButton(buttons, "Add", AddNew);
			AddButton(buttons, "Cut", Cut);
			AddButton(buttons, "Paste", Paste);
			AddButton(buttons, "Close", Close);
			_tree.Dock = DockStyle.Left;
			_tree.Width = 220;
			_tree.HideSelection = false;
			_tree.AfterSelect += delegate { _grid.SelectedObject = _tree.SelectedNode == null ? null : _tree.SelectedNode.Tag; };
			_grid.Dock = DockStyle.Fill;
			_grid.PropertyValueChanged += delegate { _control.StaticUpdate(); };
			// The grid is added first because docking is laid out in reverse order of adding, so
			// the bottom row and the left tree take their space before the grid fills what
			// remains.
			Controls.Add(_grid);
			Controls.Add(_tree);
			Controls.Add(buttons);
		}

		protected override void OnLoad(EventArgs e)
		{
			_tree.ExpandAll();
			base.OnLoad(e);
		}

		private static void AddButton(FlowLayoutPanel panel, string text, MethodInvoker action)
		{
			Button button = new Button();
			button.Text = text;
			button.Click += delegate { action(); };
			panel.Controls.Add(button);
		}

		// A root node.
		public TreeNode AddObject(object o, string name)
		{
			return AddNode(_tree.Nodes, o, name);
		}

		// A root node for a collection or the ImageCollection.
		public TreeNode AddObject(object o)
		{
			return AddNode(_tree.Nodes, o, NameOf(o));
		}

		public TreeNode AddObject(object o, TreeNode parent)
		{
			return AddNode(parent.Nodes, o, NameOf(o));
		}

		public void SetSelectedObject(object o)
		{
			_tree.SelectedNode = Find(_tree.Nodes, o);
			_grid.SelectedObject = o;
		}

		private static string NameOf(object o)
		{
			return o is BaseObject ? ((BaseObject)o).Name : o.GetType().Name;
		}

		// An added object adds its own children.
		private TreeNode AddNode(TreeNodeCollection nodes, object o, string name)
		{
			TreeNode node = nodes.Add(name);
			node.Tag = o;
			if(o is IBaseObject)
				((IBaseObject)o).ConfigureTree(this, node);
			return node;
		}

		private static TreeNode Find(TreeNodeCollection nodes, object o)
		{
			foreach(TreeNode node in nodes)
			{
				// Depth-first search by reference, returning the first match; no match gives null,
				// which clears the tree selection.
				TreeNode found = node.Tag == o ? node : Find(node.Nodes, o);
				if(found != null)
					return found;
			}
			return null;
		}

		private IBaseCollection SelectedCollection
		{
			get { return _tree.SelectedNode == null ? null : _tree.SelectedNode.Tag as IBaseCollection; }
		}

		private void AddNew()
		{
			if(SelectedCollection != null)
				_tree.SelectedNode = AddObject(SelectedCollection.CreateObject(), _tree.SelectedNode);
		}

		private void Cut()
		{
			if(_tree.SelectedNode == null || !(_tree.SelectedNode.Tag is BaseCollectionObject))
				return;
			// Only BaseCollectionObject nodes can be cut; TreeRemove is called on the object and
			// the grid is cleared, while the object stays held in _cut.
			_cut = _tree.SelectedNode.Tag;
			((IBaseObject)_cut).TreeRemove();
			_grid.SelectedObject = null;
		}

		private void Paste()
		{
			if(_cut == null || SelectedCollection == null || !SelectedCollection.CanPaste(_cut))
				return;
			SelectedCollection.Add(_cut);
			_tree.SelectedNode = AddObject(_cut, _tree.SelectedNode);
			// Clearing _cut lets each cut object be pasted only once.
			_cut = null;
		}
	}
}
