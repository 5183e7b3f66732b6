// Stand-in for Actipro's XmlSchemaResolver (the XML language add-on of its syntax editor, not served): the type our
// XML editor keeps; the stand-in resolves nothing (our code reads no member of it).
namespace ActiproSoftware.Text.Languages.Xml.Implementation
{
    public class XmlSchemaResolver
    {
    }
}
