using System.Xml.Serialization;
using System;


namespace MiraVia
{
	///<summary>
	/// Represents a light layout.
	///</summary>
	public class LightLayout
	{
		/// <summary>
		/// Stays 0 when the Id attribute is absent from the XML.
		/// </summary>
		private Int32 id;

		// Constructors
		public LightLayout(){}

		// Properties
		[XmlAttribute("Id")]
		public Int32 ID
		{
			get{ return id;}
			set { id = value;}
		}
	}
}
