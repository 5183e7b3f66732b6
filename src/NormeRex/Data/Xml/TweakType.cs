using System;
using System.Xml.Serialization;

namespace NormeRex.Data.Xml
{
	/// <summary>
	/// How a tweak's value is put into the selected node.
	/// </summary>
	[Serializable]
	public enum TweakType
	{
		/// <remarks/>
		SetValue,

		/// <remarks/>
		InsertInnerXml,

		/// <remarks/>
		InsertOuterXml,
	}
}
