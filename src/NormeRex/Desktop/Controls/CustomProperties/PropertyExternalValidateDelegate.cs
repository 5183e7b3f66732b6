#region

using System.Xml;

#endregion

namespace NormeRex.Desktop.Controls.CustomProperties;

/// <summary>
/// Returns true when the value is valid, otherwise false with a message in errorMessage.
/// </summary>
public delegate bool PropertyExternalValidateDelegate(
    // Name of the designated property being validated.
    string propertyName,

    // Value of the specified property.
    object value,

    // Reference to the XML document being processed.
    XmlDocument document,

    // Reference to an output message for validation results.
    out string errorMessage);
