/*
 * Reports which parts of a protocol may be changed and whether calculation is allowed.
 */
using System;

namespace NormeRex.Data.Interfaces {
    public interface IProtocolOperationsPermissions {
        Boolean CanModifyInputData { get; }
        Boolean CanModifyNotes { get; }
        Boolean CanModifyQualityControlSettings { get; }
        Boolean CanModifyMatrixTransformConfiguration { get; }
        Boolean CanModifyScripts { get; }
        Boolean CanModifyTemplates { get; }
        Boolean CanModifyResultsVersions { get; }
        Boolean CanCalculate { get; }

        /// <summary>
        /// Raised when the flags may have changed; read them again rather than caching them.
        /// </summary>
        event EventHandler PermissionsChanged;
    }
}
