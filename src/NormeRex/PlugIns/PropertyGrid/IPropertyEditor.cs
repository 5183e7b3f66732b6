/*
 * Editor contract: initialise from a settings string, take a host context, bind or clear a source,
 * and validate a value against an XML document, returning an error message.
 */
using System.Xml;

namespace NormeRex.PlugIns.PropertyGrid
{
    public interface IPropertyEditor
    {   
        void Initialize(string settings);
        void SetExternalContext(IExternalContext context);
        void Bind(IBindingSourceBase source);
        void ClearBinding();
        bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage);
    }
}
