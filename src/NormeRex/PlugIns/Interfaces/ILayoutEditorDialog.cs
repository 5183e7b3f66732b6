/*
 * Shows a layout editor for a plate or a rack and returns the dialog result; each call chooses
 * whether the edit goes into the audit trail, and the rack version also takes the assay layout
 * configuration.
 */
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Interfaces
{
    public interface ILayoutEditorDialog
    {
        LayoutEditorDialogResult ShowPlate(LayoutEditorPopulation population, UserLayoutType layoutToEdit, bool addToAuditTrail);
        LayoutEditorDialogResult ShowRack(UserLayoutType layoutToEdit, assayLayouts config, bool addToAuditTrail);
    }
}
