/*
 * A float point that raises Updated after every set of X or Y, even when the value is unchanged,
 * while the constructor sets both fields without raising it.
 */
using System;
using System.ComponentModel;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// A point whose coordinates can be changed in place; it tells its owner through Updated.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class PointFF
	{
		private float _x;
		private float _y;

		public PointFF(float x, float y)
		{
			_x = x;
			_y = y;
		}

		[Description("Fires when X or Y changes.")]
		public event EventHandler Updated;

		[Description("The horizontal coordinate."), DefaultValue(0f)]
		public float X
		{
			get { return _x; }
			set { _x = value; FireUpdated(); }
		}

		[Description("The vertical coordinate."), DefaultValue(0f)]
		public float Y
		{
			get { return _y; }
			set { _y = value; FireUpdated(); }
		}

		public override string ToString()
		{
			// The floats are converted with the current culture, so the decimal separator can
			// differ between machines.
			return _x + "; " + _y;
		}

		private void FireUpdated()
		{
			if(Updated != null)
				Updated(this, EventArgs.Empty);
		}
	}
}
