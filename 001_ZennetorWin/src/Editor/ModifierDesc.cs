using System.Xml.Linq;
using Zennetor;

namespace ZennetorWin.Editor
{
	/// <summary>
	/// A modifier of the selected dynob with the XML element it is saved to; the ComboBox shows
	/// the modifier's name.
	/// </summary>
	public class ModifierDesc
	{
		public Modifier modifier;
		public XElement xml;

		public ModifierDesc(Modifier modifier, XElement xml)
		{
			this.modifier = modifier;
			this.xml = xml;
		}

		public override string ToString()
		{
			return modifier.ToString();
		}
	}
}
