/*
 * Declares the enums and interfaces shared by the instruments. Objects call IBaseControl to
 * request repaints, and IScale maps between values, angles and points. IBaseObject,
 * IBaseCollection and IBaseCollectionObject are implemented explicitly by BaseObject and its
 * subclasses.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GALDALOR.Instruments.Common
{
	public enum BackgroundScale { Circle }

	public enum BevelTypeEnum { None, Solid }

	public enum RotationDirectionEnum { Clockwise, Counterclockwise }

	public enum NeedleStyle { Needle, Line, CircleEnd }

	public interface IBaseControl
	{
		void StaticUpdate();
		void DynamicUpdate();
		void SetDirty(bool dirty);
		bool IsInitializing();
	}

	public interface IScale
	{
		bool LogScale { get; }
		double MinValue { get; }
		double MaxValue { get; }
		/// <summary>
		/// Returns degrees: AngularTick and Annular multiply the result by π/180 and place points
		/// with sin for X and cos for Y.
		/// </summary>
		float GetPosition(double value);
		float GetAngleFromPoint(PointF point);
		double GetValueFromPoint(PointF point);
		double GetValueFromAngle(float angle);
	}

	public interface IBaseObject
	{
		void OnPaint(Graphics g);
		void SetControl(IBaseControl control);
		bool TreeRemove();
		void ConfigureTree(UIConfigDialog dlg, TreeNode treenode);
		void WriteXML(XMLPersist info);
		void ReadXML(XMLPersist info);
	}

	public interface IBaseCollection
	{
		object Find(object index);
		void RemoveObject(object o);
		IBaseObject CreateObject();
		int Add(object o);
		bool CanPaste(object pasteobject);
	}

	public interface IBaseCollectionObject
	{
		void Initialize(IBaseControl basecontrol, BaseCollection collection);
	}

	public interface IUsesImages
	{
		ImageCollection Images { get; }
	}

	public interface IFlashTrackInfo
	{
		void Configure(string context, FlashTrackBar bar);
	}

	public interface ITrack2DBarInfo
	{
		void Configure(string context, Track2DBar bar);
	}
}
