/*
 * Keeps the hub's change flags: MarkChanged records an edit and raises changedHandlers, while the
 * other methods set or clear single flags. SuspendNotifications and ResumeNotifications toggle
 * isInitialized, which MarkChanged checks so that only HasChanges is recorded.
 */
using System;

using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripts;

namespace NormeRex.Desktop.Analysis.Core {
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IDisposable, IFlagging, ISections, IMatrixTransformAnalysisOperations, IAssayContent, IMeasurementsOperations {

        #region Nested Types

        internal partial class HubState {

            public void MarkChanged(bool skipProtocolSpecific = false, bool calculable = true, bool canCalculate = true) {
                HasChanges = true;
                // While suspended, only HasChanges is set; the unsaved, calculable and
                // protocol-specific flags keep their values and no handler runs.
                if (isInitialized) {
                    return;
                }
                HasUnsavedChanges = true;
                // The |= only ever raises these flags, so a false argument keeps an earlier true:
                // calculable false after a call with true leaves HasCalculableChanges true.
                HasCalculableChanges |= calculable;
                CanCalculate |= canCalculate;
                if (!skipProtocolSpecific) {
                    HasProtocolSpecificUnsavedChanges = true;
                }
                changedHandlers?.Invoke();
            }

            public void ClearChanges() {
                // HasCalculableChanges and CanCalculate are left as they are;
                // ClearCalculableChanges and DisableCalculation reset those.
                HasChanges = HasUnsavedChanges = HasProtocolSpecificUnsavedChanges = false;
            }

            public void EnableCalculation() {
                CanCalculate = true;
            }

            public void DisableCalculation() {
                CanCalculate = false;
            }

            public void MarkCalculableChanges() {
                HasCalculableChanges = true;
            }

            public void ClearCalculableChanges() {
                HasCalculableChanges = false;
            }

            public void ClearProtocolSpecificChanges() {
                HasProtocolSpecificUnsavedChanges = false;
            }

            public void SuspendNotifications() {
                isInitialized = true;
            }

            public void ResumeNotifications() {
                isInitialized = false;
            }
        }

        #endregion Nested Types

    }
}
