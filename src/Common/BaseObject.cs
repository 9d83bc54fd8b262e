/*
 * Defines the bases for every painted object. BaseObject keeps the control, the name and the
 * dialog tree node, and routes the IBaseObject calls to protected virtuals. BaseCollectionObject
 * adds its collection and a default name. BaseCollection keeps items in an ArrayList, paints them
 * and passes the control down to them. Adding runs Create, then the typed Add, then AddItem, which
 * initializes the item before listing it. Removing runs TreeRemove, then RemoveObject. Repaint
 * requests do nothing while no control is set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// The base of every object that a control paints, saves and shows in its configuration dialog.
	/// </summary>
	public abstract class BaseObject : IBaseObject, IComponent
	{
		protected IBaseControl _control;
		protected string _name;
		protected UIConfigDialog _dialog;
		protected TreeNode _treeNode;
		private ISite _site;

		public event EventHandler Disposed;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISite Site
		{
			get { return _site; }
			set { _site = value; }
		}

		[Category("Design")]
		[Description("The name of the object.")]
		public string Name
		{
			get { return _name; }
			set
			{
				_name = value;
				// Once ConfigureTree has attached a node, the dialog's tree label follows the
				// name.
				if(_treeNode != null)
					_treeNode.Text = value;
			}
		}

		public virtual void Dispose()
		{
			if(Disposed != null)
				Disposed(this, EventArgs.Empty);
		}

		protected internal virtual void OnPaint(Graphics g)
		{
		}

		protected virtual void WriteXML(XMLPersist info)
		{
		}

		protected virtual void ReadXML(XMLPersist info)
		{
		}

		protected virtual bool TreeRemove()
		{
			if(_treeNode != null)
				_treeNode.Remove();
			// Clearing the node keeps later renames from touching a removed node.
			_treeNode = null;
			return true;
		}

		protected virtual void ConfigureTree(UIConfigDialog dlg, TreeNode treenode)
		{
			_dialog = dlg;
			_treeNode = treenode;
		}

		protected virtual void SetControl(IBaseControl control)
		{
			_control = control;
		}

		/// <summary>
		/// Does nothing until a control is set, so setters work before the object is added.
		/// </summary>
		protected void StaticUpdate()
		{
			if(_control != null)
				_control.StaticUpdate();
		}

		protected void DynamicUpdate()
		{
			if(_control != null)
				_control.DynamicUpdate();
		}

		/// <summary>
		/// Explicit members let collections and the dialog reach the protected overrides through
		/// IBaseObject.
		/// </summary>
		void IBaseObject.OnPaint(Graphics g) { OnPaint(g); }
		void IBaseObject.SetControl(IBaseControl control) { SetControl(control); }
		bool IBaseObject.TreeRemove() { return TreeRemove(); }
		void IBaseObject.ConfigureTree(UIConfigDialog dlg, TreeNode treenode) { ConfigureTree(dlg, treenode); }
		void IBaseObject.WriteXML(XMLPersist info) { WriteXML(info); }
		void IBaseObject.ReadXML(XMLPersist info) { ReadXML(info); }
	}

	/// <summary>
	/// An object that lives in a BaseCollection.
	/// </summary>
	public abstract class BaseCollectionObject : BaseObject, IBaseCollectionObject
	{
		protected BaseCollection _collection;

		protected virtual void Initialize(IBaseControl basecontrol, BaseCollection collection)
		{
			_control = basecontrol;
			_collection = collection;
			// Only an unnamed object gets a default name. Initialize runs before the list add, so
			// the third caption added becomes "Caption3".
			if(string.IsNullOrEmpty(_name))
				_name = collection._rootChildName + (collection.Count + 1);
		}

		// Cut: off the dialog's tree and out of the collection.
		protected override bool TreeRemove()
		{
			// Leaves the dialog tree first, then the collection, which requests static and dynamic
			// repaints.
			base.TreeRemove();
			((IBaseCollection)_collection).RemoveObject(this);
			return true;
		}

		void IBaseCollectionObject.Initialize(IBaseControl basecontrol, BaseCollection collection) { Initialize(basecontrol, collection); }
	}

	/// <summary>
	/// A list of BaseCollectionObjects that paints them and hands them its control.
	/// </summary>
	public abstract class BaseCollection : BaseObject, IBaseCollection, IEnumerable
	{
		/// <summary>
		/// Paint order is list order, so later items draw over earlier ones.
		/// </summary>
		protected internal ArrayList _list = new ArrayList();
		protected internal string _rootChildName;
		/// <summary>
		/// Null for collections built without a scale, such as captions. Items read it in
		/// Initialize.
		/// </summary>
		internal IScale _parentScale;

		protected BaseCollection(IBaseControl control)
		{
			_control = control;
		}

		protected BaseCollection(IBaseControl control, IScale scale)
			: this(control)
		{
			_parentScale = scale;
		}

		[Browsable(false)]
		[Description("The number of objects in the collection.")]
		public int Count
		{
			get { return _list.Count; }
		}

		[Description("Gets an object of the collection by its index or name.")]
		public object this[object index]
		{
			get { return ((IBaseCollection)this).Find(index); }
		}

		public IEnumerator GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		protected abstract IBaseObject CreateObject();
		protected abstract int Add(object o);
		protected abstract bool CanPaste(object pasteobject);

		// The Add of the collections that draw in the static layer.
		internal int AddItem(BaseCollectionObject o)
		{
			((IBaseCollectionObject)o).Initialize(_control, this);
			// The item already has its control and name when the repaint below is requested.
			int i = _list.Add(o);
			if(_control != null)
			{
				// In a designer container, the item is also added there as a component.
				if(((Control)_control).Container != null)
					((Control)_control).Container.Add(o);
				_control.StaticUpdate();
				_control.SetDirty(true);
			}
			return i;
		}

		protected internal override void OnPaint(Graphics g)
		{
			foreach(IBaseObject o in _list)
				o.OnPaint(g);
		}

		protected override void SetControl(IBaseControl control)
		{
			base.SetControl(control);
			foreach(IBaseObject o in _list)
				o.SetControl(control);
		}

		protected override void ConfigureTree(UIConfigDialog dlg, TreeNode treenode)
		{
			base.ConfigureTree(dlg, treenode);
			foreach(object o in _list)
				dlg.AddObject(o, treenode);
		}

		object IBaseCollection.Find(object index)
		{
			// A non-string index is converted to a position in the list. A string matches the
			// first object with that name, or returns null if none does.
			if(!(index is string))
				return _list[Convert.ToInt32(index)];
			foreach(BaseObject o in _list)
				if(o.Name == (string)index)
					return o;
			return null;
		}

		void IBaseCollection.RemoveObject(object o)
		{
			// ArrayList.Remove leaves the list as it is for an absent object, but the repaints
			// below are still requested.
			_list.Remove(o);
			if(_control != null)
			{
				_control.StaticUpdate();
				_control.DynamicUpdate();
				_control.SetDirty(true);
			}
		}

		IBaseObject IBaseCollection.CreateObject() { return CreateObject(); }
		int IBaseCollection.Add(object o) { return Add(o); }
		bool IBaseCollection.CanPaste(object pasteobject) { return CanPaste(pasteobject); }
	}
}
