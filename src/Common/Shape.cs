/*
 * Paints a polygon set by SetShape through a private matrix that derived classes change with Reset
 * and Rotate. The brush is kept between paints and remade only when _rebuild is set, as ReadXML
 * does after reading BackColor.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// A filled polygon, given in scale units and drawn through its own matrix.
	/// </summary>
	public abstract class Shape : BaseCollectionObject
	{
		protected Color _backColor;
		protected bool _rebuild = true;
		private PointF[] _points;
		private Matrix _matrix = new Matrix();
		private SolidBrush _brush;

		// xy holds the corners as x, y pairs.
		protected void SetShape(float[] xy)
		{
			// An odd-length array drops its last value; six values give three corners.
			_points = new PointF[xy.Length / 2];
			for(int i = 0; i < _points.Length; i++)
				_points[i] = new PointF(xy[2 * i], xy[2 * i + 1]);
		}

		protected void Reset()
		{
			_matrix.Reset();
		}

		protected void Rotate(float degrees)
		{
			_matrix.Rotate(degrees);
		}

		protected internal virtual void UpdateShape()
		{
		}

		protected internal override void OnPaint(Graphics g)
		{
			if(_points == null)
				return;
			// The old brush is disposed before a new one is made from the current _backColor.
			if(_rebuild || _brush == null)
			{
				if(_brush != null)
					_brush.Dispose();
				_brush = new SolidBrush(_backColor);
				_rebuild = false;
			}
			Matrix old = g.Transform;
			g.MultiplyTransform(_matrix);
			g.FillPolygon(_brush, _points);
			// Restoring the saved transform stops this shape's matrix from carrying over to
			// whatever paints next on the same Graphics.
			g.Transform = old;
		}

		protected override void WriteXML(XMLPersist info)
		{
			info.AddValue("BackColor", _backColor);
		}

		protected override void ReadXML(XMLPersist info)
		{
			info.GetValue("BackColor", ref _backColor, _backColor);
			_rebuild = true;
		}
	}
}
