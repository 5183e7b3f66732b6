/*
 * Exposes read-only flags for which protocol operations are allowed, such as editing input, notes,
 * QC settings, transforms, scripts, templates and result versions, or calculating, plus Refresh
 * and a PermissionsChanged event for listeners.
 */
using System;

namespace NormeRex.PlugIns.Interfaces
{
    public interface IProtocolOperationsPermissions
    {
        bool CanModifyInputData { get; }
        bool CanModifyNotes { get; }
        bool CanModifyQualityControlSettings { get; }
        bool CanModifyMatrixTransformConfiguration { get; }
        bool CanModifyScripts { get; }
        bool CanModifyTemplates { get; }
        bool CanModifyResultsVersions { get; }
        bool CanCalculate { get; }

        event EventHandler PermissionsChanged;
        void Refresh();
    }
}
