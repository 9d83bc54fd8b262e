using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace GALDALOR.Instruments.Common
{
	/// <summary>
	/// Writes values to, and reads them from, the child elements of one XML element, in the invariant culture.
	/// </summary>
	public class XMLPersist
	{
		private XmlElement _element;

		public XMLPersist(XmlElement element)
		{
			_element = element;
		}

		public void AddValue(string name, object value)
		{
			Append(name).InnerText = Format(value);
		}

		// Writes the value only where it differs from the default that a read falls back to.
		public void AddValue(string name, object value, object def)
		{
			if(!value.Equals(def))
				AddValue(name, value);
		}

		// One child element an item, written by the item itself.
		public void AddValue(string name, BaseCollection collection)
		{
			XmlElement element = Append(name);
			foreach(IBaseObject o in collection)
			{
				XmlElement item = _element.OwnerDocument.CreateElement(collection._rootChildName);
				element.AppendChild(item);
				o.WriteXML(new XMLPersist(item));
			}
		}

		public void GetValue(string name, ref bool value, bool def) { value = (bool)GetValue(name, value, def); }
		public void GetValue(string name, ref double value, double def) { value = (double)GetValue(name, value, def); }
		public void GetValue(string name, ref float value, float def) { value = (float)GetValue(name, value, def); }
		public void GetValue(string name, ref string value, string def) { value = (string)GetValue(name, value, def); }
		public void GetValue(string name, ref PointF value, PointF def) { value = (PointF)GetValue(name, value, def); }
		public void GetValue(string name, ref Color value, Color def) { value = (Color)GetValue(name, value, def); }

		// The value read, of the default's type, or the default where the element is absent.
		public object GetValue(string name, object value, object def)
		{
			XmlElement element = _element[name];
			return element == null ? def : Parse(element.InnerText, def.GetType());
		}

		// Empties the collection, then makes each item with CreateObject and reads it.
		public void GetValue(string name, BaseCollection collection)
		{
			collection._list.Clear();
			XmlElement element = _element[name];
			if(element == null)
				return;
			foreach(XmlNode node in element.ChildNodes)
			{
				if(node is XmlElement)
					((IBaseCollection)collection).CreateObject().ReadXML(new XMLPersist((XmlElement)node));
			}
		}

		private XmlElement Append(string name)
		{
			XmlElement element = _element.OwnerDocument.CreateElement(name);
			_element.AppendChild(element);
			return element;
		}

		private static string Format(object value)
		{
			if(value is PointF)
				return Format(((PointF)value).X) + ";" + Format(((PointF)value).Y);
			if(value is float || value is double)
				return ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture);
			return TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
		}

		private static object Parse(string text, Type type)
		{
			if(type != typeof(PointF))
				return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
			string[] xy = text.Split(';');
			return new PointF((float)Parse(xy[0], typeof(float)), (float)Parse(xy[1], typeof(float)));
		}
	}
}
