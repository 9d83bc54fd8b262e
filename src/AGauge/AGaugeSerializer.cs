using System.ComponentModel.Design.Serialization;
using GALDALOR.Instruments.Common;

namespace GALDALOR.Instruments.AGauge
{
	/// <summary>
	/// Code serializer that hands both directions to the serializer registered for the gauge's base
	/// type. Before serializing, it clears the control's dirty flag through IBaseControl, so
	/// writing designer code counts as saving the state.
	/// </summary>
	public class AGaugeSerializer : CodeDomSerializer
	{
		public override object Deserialize(IDesignerSerializationManager manager, object codeDomObject)
		{
			CodeDomSerializer baseClassSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(AGauge).BaseType, typeof(CodeDomSerializer));
			return baseClassSerializer.Deserialize(manager, codeDomObject);
		}

		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			CodeDomSerializer baseClassSerializer = (CodeDomSerializer)manager.GetSerializer(typeof(AGauge).BaseType, typeof(CodeDomSerializer));
			IBaseControl gauge = (IBaseControl)value;
			gauge.SetDirty(false);
			return baseClassSerializer.Serialize(manager, value);
		}
	}
}
