using System;
using NormeRex.Data.Roslyn;

namespace NormeRex.Scripting.Ui.ViewModels
{
    /// <summary>
    /// A tab of the event script editor (code, assemblies, XML), as the editor drives it.
    /// </summary>
    public interface AssemblyItemViewModel
    {
        /// <summary>
        /// Raised when the content of the tab changes.
        /// </summary>
        event EventHandler StateChanged;

        bool HasChanges { get; }

        void SetContext(NormeRex.Data.Xml.Script.Script script, EventType eventType, EventDestinationType destinationType);

        void ClearContent();

        bool TrySaveConfiguration(out string errorMessage);

        void SetReadOnlyState(bool isReadOnly);
    }
}
