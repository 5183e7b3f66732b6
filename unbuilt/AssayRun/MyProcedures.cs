/*
 * Serializable enums produced by the xsd tool: how a layout is chosen, and whether it describes a
 * plate or a slide.
 */
#region

using System;
using System.Resources;

using AssayRun.Utility;
#endregion

[global::System.SerializableAttribute()]
[global::System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
public enum AssayRunDetailsAssayUserDataLayoutType
{
	
	Alternate = 0,
	
	/// <summary>
	/// User takes the value 1, following Alternate.
	/// </summary>
	User,
	
	Default = 2,
}
[global::System.SerializableAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
public enum LayoutType
{
	Plate=0,
	Slide=1
}
