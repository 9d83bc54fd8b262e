/*
 * Designer for the gauge that reports its captions, its scales and each scale's needles, annulars
 * and ticks as associated components, so the design environment handles them together with the
 * control. While a designer mouse drag is in progress, only the base set is returned; the drag
 * begin and end overrides track this.
 */
using System.Collections;
using GALDALOR.Instruments.Common;

namespace GALDALOR.Instruments.AGauge
{
	/// <summary>
	/// AgaugeDesigner.
	/// </summary>
	public class AGaugeDesigner : BaseDesigner
	{
		private bool _dragging;

		public AGaugeDesigner()
		{
		}

		protected override void OnMouseDragBegin(int x, int y)
		{
			base.OnMouseDragBegin(x,y);
			this._dragging = true;
		}

		protected override void OnMouseDragEnd(bool cancel)
		{
			base.OnMouseDragEnd(cancel);
			this._dragging = false;
		}
		public override ICollection AssociatedComponents
		{
			get
			{
				ArrayList components = new ArrayList(base.AssociatedComponents);
				if(!this._dragging)
				{
					foreach(Caption text in ((AGauge)base.Component).Captions)
						components.Add(text);

					foreach(AngularScale scale in ((AGauge)base.Component).Scales)
					{
						components.Add(scale);
						foreach(Needle needle in scale.Needles)
							components.Add(needle);
						foreach(Annular annular in scale.Annulars)
							components.Add(annular);
						foreach(AngularTick tick in scale.Ticks)
							components.Add(tick);
					}
				}
				return components;
			}
		}
	}
}
