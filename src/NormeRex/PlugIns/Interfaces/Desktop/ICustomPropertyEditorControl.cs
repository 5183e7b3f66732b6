/*
 * Contract for a pluggable property editor that is set up from a settings string, bound by
 * property names to a value or to a single selection, and can validate a value against an
 * XmlDocument.
 */
using System.Xml;

namespace NormeRex.PlugIns.Interfaces.Desktop
{
    public interface ICustomPropertyEditorControl
    {
        void Initialize(string settings);
        void SetExternalContext(IExternalContext externalContext);
        void SetupValueBinding(object context, string valuePropertyName, bool isWriteable);
        void SetupSingleSelectionBinding(object context, string collectionPropertyName, string selectedIndexPropertyName);
        void ClearValueBinding();
        bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage);
    }
}
