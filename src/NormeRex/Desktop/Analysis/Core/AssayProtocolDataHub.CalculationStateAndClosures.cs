using System;
using System.Linq;
using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripts;

namespace NormeRex.Desktop.Analysis.Core
{
    /// <summary>
    /// Members the other pieces of the hub call: the state's calls of
    /// the other pieces, and the small closures and cached delegates of their queries.
    /// </summary>
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, ISections, IMatrixTransformAnalysisOperations, IAssayContent, IMeasurementsOperations, IDisposable
    {
        /// <summary>
        /// The sample IDs table is the section the hub keeps as its sample IDs section.
        /// </summary>
        private static bool IsFirstMatchingSection(TransformParameterSection section)
        {
            return section.Details != null && section.Details.IsSampleIds;
        }

        /// <summary>
        /// Writes the run details (and the protocol) into the package's current version folder;
        /// with updateNUV the not-yet-saved version takes the folder's content too. Unless forced,
        /// nothing is written while the package has no results.
        /// </summary>
        private void PersistVersionSettings(bool updateNUV = false, bool force = false)
        {
            Package.UpdateCurrentVersionFolder(RunDetails, !force);
            if (updateNUV && Package.Results != null)
            {
                Package.CopyCVFContentToNUV();
            }
        }

        /// <summary>
        /// Takes a fresh working copy of the protocol's report template.
        /// </summary>
        private void InitializeCopyOfReportTemplate()
        {
            Package.TryUpdateReportTemplateTemporaryFile();
        }

        /// <summary>
        /// Exports the latest results with an export configuration of the protocol (automatic export
        /// on calculation).
        /// </summary>
        private void PerformExpressionExport(ResultsExport export, string exportConfigPath, bool isFirstResultsVersion)
        {
            Reporting.ExportReport(new ExportRequest(export, exportConfigPath, Package.Results.Latest.ReportFilePath));
        }

        /// <summary>
        /// The record of a parameter's section data as the hub's store holds it once the value is set.
        /// </summary>
        private TableDataRecord CreateSectionDataRecord(ITransformParameterHeader header, string value)
        {
            return headerDataById[header.Id];
        }

        internal partial class HubState
        {
            /// <summary>
            /// Sets the state as a loaded package finds it: not calculated (results pending) and, when
            /// asked, with unsaved changes.
            /// </summary>
            public void SetState(bool calculated, bool hasUnsavedChanges, bool protocolLoaded)
            {
                HasCalculableChanges = !calculated;
                CanCalculate = protocolLoaded;
                HasChanges = HasUnsavedChanges = hasUnsavedChanges;
                changedHandlers?.Invoke();
            }

            /// <summary>
            /// The results are calculated: nothing calculable is left pending.
            /// </summary>
            public void SetCalculatedState()
            {
                HasCalculableChanges = false;
            }

            public void RaiseStateChanged()
            {
                changedHandlers?.Invoke();
            }

            /// <summary>
            /// A change that needs the display (and, when asked, a recalculation) updated; it is a
            /// change of the run, not of the protocol.
            /// </summary>
            public void UpdateCalculationProgress(bool calculationRequired, bool displayUpdatesRequired, bool layoutUpdateRequired)
            {
                MarkChanged(skipProtocolSpecific: true, calculable: calculationRequired, canCalculate: true);
            }

            /// <summary>
            /// The reports no longer match the settings: the results are unsaved.
            /// </summary>
            public void InvalidateReports()
            {
                MarkChanged(skipProtocolSpecific: true, calculable: false, canCalculate: true);
            }

            /// <summary>
            /// The results no longer match the settings: a recalculation is pending.
            /// </summary>
            public void InvalidateResults()
            {
                MarkCalculableChanges();
                EnableCalculation();
            }
        }

        /// <summary>
        /// The header whose property value is written (WritePropertyParameter).
        /// </summary>
        private sealed class ParameterUpdateContext
        {
            public ITransformParameterHeader header;

            public bool HasSameUserDataId(AssayRunDetailsAssayUserDataItem item)
            {
                return item.Id == header.Id;
            }
        }

        /// <summary>
        /// The analysis whose matrices number the inputs of a transform (GetInputMatrixIndexForTransform).
        /// </summary>
        private sealed class MatrixIndexScope
        {
            public MatrixTransformAnalysis analysis;

            /// <summary>
            /// The one-based position of the matrix with the given id among the analysis' matrices
            /// (0 when there is none).
            /// </summary>
            public int FindMatrixOneBasedIndex(string matrixId)
            {
                return Array.FindIndex(analysis.Matrices ?? Array.Empty<MatrixSettings>(), m => m.Id == matrixId) + 1;
            }
        }

        /// <summary>
        /// The layout change being written into the run details (OnPlateLayoutChanged).
        /// </summary>
        private sealed class LayoutChangeContext
        {
            public PlateLayoutChangedEventArgs eventArgs;

            public bool IsSameLayout(LayoutDetails.BaseLayout layout)
            {
                return UserLayoutHelpers.BaseLayoutComparer.Equals(layout, eventArgs.Layout);
            }
        }

        /// <summary>
        /// Delegates of the hub's queries, made once.
        /// </summary>
        private static class DelegateCache
        {
            public static Func<char, bool> PathPrefixCharTest;

            public static Func<InputMatrix, string> MatrixNameSelector;

            public static class Callbacks
            {
                /// <summary>
                /// The axis characters that open a path ("/", "//", "./").
                /// </summary>
                public static bool IsPathPrefixChar(char c)
                {
                    return c == '/' || c == '.';
                }

                public static string GetMatrixName(InputMatrix matrix)
                {
                    return matrix.Id;
                }
            }
        }
    }
}
