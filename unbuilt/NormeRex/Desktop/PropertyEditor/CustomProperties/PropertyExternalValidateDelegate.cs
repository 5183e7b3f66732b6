/*
 * Signature for external checks that return validity and an error message.
 */
using System.Xml;

namespace NormeRex.Desktop.PropertyEditor.CustomProperties
{
	public delegate bool PropertyExternalValidateDelegate(string propertyName, object value, XmlDocument document, out string errorMessage);
}
