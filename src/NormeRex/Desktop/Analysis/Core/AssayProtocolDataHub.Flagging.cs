/*
 * Handles flagging of whole positions and of single data points in the current run. It also reads
 * and writes the assay's sample-type configuration and keeps sample IDs and parameter entries in
 * headerDataById. Flag requests are validated, and unless changes are pending, each one is audited
 * and written into RunDetails. After that comes one of two paths. Position flags only refresh the
 * layout and the flag view through ApplyFlagChanges. Point flags mark the package as needing
 * recalculation through ClearAllFlags. Sample-ID and parameter changes store data first, then
 * raise TransformParameterDataChanged, and for sample IDs also the SampleIdsUpdated event held in
 * protocolChangedHandler.
 */
using GalaSoft.MvvmLight.Threading;
using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace NormeRex.Desktop.Analysis.Core
{
    public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, ISections, IMatrixTransformAnalysisOperations, IAssayContent, IMeasurementsOperations, IDisposable
    {
        /// <summary>
        /// Every reference is validated and then audited and applied in array order. A reference
        /// that fails validation throws after the references before it have already been written to
        /// RunDetails.
        /// </summary>
        public void SetFlagged(FlagReference[] flagReferences)
        {
            foreach (var flagReference in flagReferences)
            {
                ValidateFlagReference(flagReference);

                AuditFlagChange(flagReference);
            }

            // A batch that mixes position and point references takes both paths: a display-only
            // refresh and a request for recalculation.
            if (flagReferences.Any(x => x.IsPosition))
                ApplyFlagChanges(forceClearFlagView: false);

            // Point flags change the data that calculations use, so this path sets
            // calculationRequired instead of only refreshing the display.
            if (flagReferences.Any(x => !x.IsPosition))
                ClearAllFlags();
        }

        public DataPointReference[] GetFlags()
        {
            // The caller gets null, not an empty array, when RunDetails reports no flagged
            // collection.
            var flaggedPointsAndPositions = RunDetails.GetFlaggedPointsAndPositions();
            return flaggedPointsAndPositions?.ToArray();
        }

        public Dictionary<int, Dictionary<int, int[]>> GetFlaggedPositions()
        {
            // Yields null when RunDetails is missing. ApplyFlagChanges passes this nested map
            // straight to Layout.PopulateFlaggedPositions.
            return RunDetails?.GetFlaggedPositions();
        }

        public void ReplaceRunDetailsFlagged(Containers<double> containers)
        {
            // Overwrites both the position list and the point list wholesale from the containers,
            // with no audit entry, and then refreshes the view without forcing the flag view to
            // clear.
            RunDetails.Assay.UserData.Flagged = RunDetailsHelpers.SerializeFlaggedPositions(containers);
            RunDetails.Assay.UserData.FlaggedPoints = RunDetailsHelpers.SerializeFlaggedPoints(containers);

            ApplyFlagChanges(forceClearFlagView: false);
        }

        /// <summary> Invoked from the chart control, marking flags from double left-click or from "Flag display" tab's data grid </summary>
        public bool SetChartFlagged(FlagReference flagReference)
        {
            // Point-level flags are accepted only for plugin MTA protocols. Otherwise the method
            // returns false and changes nothing.
            if (!flagReference.IsPosition && !GetIsPluginMTA())
            {
                return false;
            }

            SetFlagged(flagReference);
            // Raised with isCalculableChanges false even when a point flag was applied; the
            // recalculation request comes from the SetFlagged path itself.
            this.RaisePackageEdited(isCalculableChanges: false);

            return true;
        }

        /// <summary> Invoked from the data grid (during regular editing). The logic of flagging individual datapoints is kept for the current software version only. </summary>
        public void UpdateRunDetailsFlaggedPositions(int uContainerIndex, int uMatrixIndex, int[] uFlaggedPositions, bool forceClearFlagView)
        {
            // While changes are pending, the call is dropped entirely: no audit entry, no change
            // to the stored flags, no refresh.
            if (hasPendingChanges) { return; }

            this.SecurityManager.AddAuditTrailEntryOperation(NormeRex.Desktop.Security.Operations.FlagSample);

            Log.Debug("Updating run details flagged positions...");

            var userData = EnsureAssayUserData();

            AssayRunDetailsAssayUserDataPositions positions;
            // Finds the Positions record for this container/matrix pair, or creates it. This
            // creates Assay and UserData on the way if they are missing.
            if (userData.Flagged == null)
            {
                positions = new AssayRunDetailsAssayUserDataPositions();
                userData.Flagged = new[] {positions};
            }
            else
            {
                positions = userData.Flagged.FirstOrDefault(x => x.Container == uContainerIndex &&
                                                                 x.Matrix == uMatrixIndex);
                if (positions == null)
                {
                    positions = new AssayRunDetailsAssayUserDataPositions();
                    // Union appends the new record, because it is a fresh object and so distinct
                    // from every existing entry.
                    userData.Flagged = userData.Flagged.Union(new[] {positions}).ToArray();
                }
            }

            // Container and matrix arrive 1-based here. The Specified flags are set only above 1,
            // so container 1 gives ContainerSpecified false and container 2 gives true.
            positions.Container = uContainerIndex;
            positions.ContainerSpecified = uContainerIndex > 1;
            positions.Matrix = uMatrixIndex;
            positions.MatrixSpecified = uMatrixIndex > 1;

            // The stored flag references are 0-based, so both indices are shifted down before the
            // lookup.
            var existingFlags = GetFlaggedPositionIndices(uContainerIndex - 1, uMatrixIndex - 1);
            // A detailed audit line is written only when the count changes. Swapping one flagged
            // position for another, with the same count, leaves only the generic entry from above.
            // Example: existing {2,5} and new {2,5,7} give isMore true and Except {7}, which is
            // reported as "Position 8 flagged."
            if (existingFlags.Length != uFlaggedPositions.Length)
            {
                var isMore = uFlaggedPositions.Length > existingFlags.Length;

                var positionsAdjusted = (isMore ? uFlaggedPositions.Except(existingFlags) : existingFlags.Except(uFlaggedPositions))
                    .Select(x => (x + 1).ToString()).ToArray();

                this.SecurityManager.AddAuditTrailEntryOperation(NormeRex.Desktop.Security.Operations.FlagSample,
                    $"Position {string.Join(", ", positionsAdjusted)} {(isMore ? "" : "un")}flagged.");
            }

            // The whole set for this pair is replaced by the CSV of the incoming indices, as
            // given.
            positions.Value = CsvFormatter.ConvertToCsv(uFlaggedPositions);

            ApplyFlagChanges(forceClearFlagView);
        }

        /// <summary>
        /// Writes to the flags as well as auditing them: the flag is applied through
        /// AssayFlagsService between a generic FlagSample entry and a descriptive one. With pending
        /// changes nothing is applied.
        /// </summary>
        private void AuditFlagChange(FlagReference flagReference)
        {
            if (hasPendingChanges) { return; }

            var runDetailsAccessor = new AssayFlagsService(RunDetails);
            this.SecurityManager.AddAuditTrailEntryOperation(NormeRex.Desktop.Security.Operations.FlagSample);
            runDetailsAccessor.ApplyFlag(flagReference);
            this.SecurityManager.AddAuditTrailEntryOperation(NormeRex.Desktop.Security.Operations.FlagSample, DescribeFlagReference(flagReference));
        }

        private string DescribeFlagReference(FlagReference flagReference)
        {
            // Indices are raised to 1-based for display text. GetPositionLabel lowers them again
            // for the layout lookups but passes the 1-based position to GetPositionId.
            var n_container = flagReference.Container + 1;
            var n_position = flagReference.Position + 1;
            var n_point = flagReference.Point + 1;

            var positionId = GetPositionLabel(n_container, n_position);
            var flagState = $"{(flagReference.FlagState ? "" : "un")}flagged";

            // Example: an unflagging position reference gives "Position <id> <sample> unflagged."
            // A point reference with Point 0 gives "Point 1 of position …".
            return flagReference.IsPosition
                ? $"Position {positionId} {flagState}."
                : $"Point {n_point} of position {positionId} {flagState}.";
        }

        private string GetPositionLabel(int container, int position)
        {
            var positionInfo = Layout.CurrentLayout.GetLayoutPosition(container - 1, position - 1);
            var positionId = this.Layout.CurrentLayout.GetPositionId((uint)position);
            var sampleName = this.Layout.CurrentLayout.GetAbsoluteSampleName(container - 1, positionInfo);

            return $"{positionId} {sampleName}";
        }

        /// <summary>
        /// Throws IndexOutOfRangeException on negative indices, or on container, matrix or position
        /// indices at or above the current counts. Point is checked only for being non-negative,
        /// and only for point references.
        /// </summary>
        private void ValidateFlagReference(DataPointReference flagReference)
        {
            if (flagReference.Container < 0 ||
                flagReference.Matrix < 0 ||
                flagReference.Position < 0 ||
                (!flagReference.IsPosition && flagReference.Point < 0))
            {
                throw new IndexOutOfRangeException("Flag reference cannot contain negative indices.");
            }

            if (flagReference.Container >= Layout.ActiveContainerCollection.NumContainers)
            {
                throw new IndexOutOfRangeException("Flag reference container index out of range.");
            }

            var matrixCount = GetMatrixCount();
            if (flagReference.Matrix >= matrixCount)
            {
                throw new IndexOutOfRangeException("Flag reference matrix index out of range.");
            }

            if (flagReference.Position >= Layout.CurrentLayout.NumPositions)
            {
                throw new IndexOutOfRangeException("Flag reference position index out of range.");
            }
        }

        private int GetMatrixCount()
        {
            // The matrix count comes from the numeric matrix collection for plugin MTA protocols,
            // otherwise from the measurement matrices. This keeps validation in line with the kind
            // of protocol.
            return GetIsPluginMTA()
                ? this.ProtocolContext.MatrixCollection.Numeric.Count
                : this.ProtocolContext.Measurements.Matrices.Length;
        }

        private int[] GetFlaggedPositionIndices(int uContainerIndex, int uMatrixIndex)
        {
            // Returns 0-based position indices for one container/matrix pair. The result is empty
            // when RunDetails or its references are missing.
            var flaggedReferences = this.RunDetails?.GetFlaggedPositionsReferences();
            if (flaggedReferences == null)
                return Array.Empty<int>();

            return flaggedReferences
                .Where(flag => flag.Container == uContainerIndex && flag.Matrix == uMatrixIndex)
                .Select(flag => flag.Position).ToArray();
        }

        /// <summary>
        /// Builds any missing Assay or UserData level in place, so callers can write flags into a
        /// run that has none yet.
        /// </summary>
        private AssayRunDetailsAssayUserData EnsureAssayUserData()
        {
            if (RunDetails.Assay == null)
                RunDetails.Assay = new AssayRunDetailsAssay() {ArrayTransNums = ""};

            if (RunDetails.Assay.UserData == null)
                RunDetails.Assay.UserData = new AssayRunDetailsAssayUserData();

            return RunDetails.Assay.UserData;
        }

        private void ApplyFlagChanges(bool forceClearFlagView)
        {
            // Flags are treated as display and layout changes only. The settings are pushed before
            // the layout reads the flagged positions back from RunDetails.
            this.State.UpdateCalculationProgress(calculationRequired: false, displayUpdatesRequired: true, layoutUpdateRequired: true);
            bool result = PushCurrentVersionSettings(false, false);

            // The layout is repopulated after the settings push so the UI notification that
            // follows sees the new flags.
            Layout.PopulateFlaggedPositions(GetFlaggedPositions());

            NotifyFlaggedDataUpdateUI(forceClearFlagView);
        }

        private void ClearAllFlags()
        {
            // Same push as ApplyFlagChanges, but with calculationRequired true, followed by a
            // request for recalculation of the package.
            this.State.UpdateCalculationProgress(calculationRequired: true, displayUpdatesRequired: true, layoutUpdateRequired: true);
            bool result = PushCurrentVersionSettings(false, false);

            RaisePackageRequiresCalculation();
        }

        private void RunOnUIThread(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // Runs the action inline when already on the UI dispatcher thread. Otherwise
            // Dispatcher.Invoke marshals it and blocks until it finishes.
            if (Thread.CurrentThread == DispatcherHelper.UIDispatcher.Thread)
            {
                action();
            }
            else
            {
                DispatcherHelper.UIDispatcher.Invoke(action);
            }
        }

        /// <summary> Gets the sample configuration sampel types </summary>
        public SampleType[] GetConfigSampleTypes()
        {
            try
            {
                // A null Assay or Layouts gives an empty array. Any exception while reading the
                // configuration is logged and rethrown unchanged.
                return this.Assay?.Layouts?.SampleTypes ?? Array.Empty<SampleType>();
            }
            catch (Exception ex)
            {
                Log.Error("Assay config xml is in invalid state.", ex);
                throw;
            }
        }

        /// <summary> Updates the layout sample types configuration among assay configuration file. </summary>
        /// <param name="newSamples"> The samples to store </param>
        public void UpdateConfigSampleTypes(IEnumerable<SampleType> newSamples)
        {
            // Uses the argument as a list when it already is one, so a lazy sequence is enumerated
            // only once. A null argument becomes an empty list.
            var samples = newSamples as IList<SampleType> ?? newSamples?.ToList() ?? new List<SampleType>();
            // Null or empty input only logs a warning and leaves the saved configuration
            // untouched.
            if (!samples.Any())
            {
                Log.Warn($"The method was called with an empty/null argument for some reason.");
                return;
            }
            // Replaces the sample types completely and saves the assay model straight away.
            this.Assay.Layouts.SampleTypes = samples.ToArray();
            this.SaveAssayModel(this.Assay);
        }

        public event EventHandler SampleIdsUpdated
        {
            add
            {
                // Lock-free subscription: the combined delegate is stored only if
                // protocolChangedHandler still holds the value read before. Otherwise the loop
                // retries with the newer value, so concurrent add/remove calls don't lose each
                // other's handlers.
                EventHandler current = protocolChangedHandler;
                EventHandler previous;
                do
                {
                    previous = current;
                    var combined = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref protocolChangedHandler, combined, previous);
                } while (current != previous);
            }
            remove
            {
                EventHandler current = protocolChangedHandler;
                EventHandler previous;
                do
                {
                    previous = current;
                    var reduced = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref protocolChangedHandler, reduced, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Fixed key under which sample IDs are stored and looked up in headerDataById.
        /// </summary>
        private string SampleIdsParameterId { get { return "EEF40E99-7651-4941-BB2E-142EA39CE1E6"; } }

        /// <summary>
        /// Null when no sample-IDs section exists. NotifySampleIdChanged uses it to build the
        /// data-grid refresh record.
        /// </summary>
        private ITransformParameterHeader SampleIdsHeader { get { return this.SampleIdsSection?.Details; } }

        #region Public IParameters methods

        /// <summary> Sets sample ids. The sample ids storage is separate from layout and running protocol, used specifically for the cases like matrix decays. </summary>
        /// <exception cref="ArgumentException"> <see cref="SampleIdsParameterId"/> is not in analysis sections list. </exception>
        /// <exception cref="ArgumentNullException"> <paramref name="data"/> is <c>null</c>. </exception>
        public void SetSampleIds(string[] data)
        {
            // The null check comes before the configuration check, so a null array throws
            // ArgumentNullException even when sample IDs aren't configured.
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            this.EnsureSampleIdsConfigured();

            this.headerDataById.SetData(this.SampleIdsParameterId, data);
            // Listeners get only the first ID, or null for an empty array.
            this.NotifySampleIdChanged(data.FirstOrDefault());
        }

        private void EnsureSampleIdsConfigured()
        {
            if (!this.HasSampleIds())
                throw new ArgumentException("Sample IDs section is not configured for this protocol.");
        }

        /// <summary> Modifies the collection of SAMPLE IDs by modifying the specified element by its ordinal </summary>
        /// <param name="index"> The 0-based index of the element to modify </param>
        /// <param name="value"> The new value to place on the speicifed element </param>
        public void SetSampleId(int index, string value)
        {
            // Index 0 is accepted despite the message; only negative indices are rejected here.
            // The upper bound is checked after the sample-ID section is confirmed.
            if (index < 0)
                throw new ArgumentException("Index should be greater than 0.", nameof(index));

            this.EnsureSampleIdsConfigured();

            var sampleIds = this.GetSampleIds();
            if (sampleIds.Length <= index)
                throw new ArgumentException("Index should be less than Sample Ids count.", nameof(index));

            // The updated array is stored back under the same key before listeners are notified.
            sampleIds[index] = value;
            this.headerDataById.SetData(this.SampleIdsParameterId, sampleIds);
            this.NotifySampleIdChanged(value);
        }

        /// <summary> Determines whether this instance contains parameters referred with "SampleIds" id </summary>
        public bool HasSampleIds()
        {
            return this.headerDataById.HasSample(this.SampleIdsParameterId);
        }

        /// <summary> Gets the sample ids.  The sample ids storage is separate from layout and running protocol, used specifically for the cases like matrix decays. </summary>
        /// <exception cref="ArgumentException"> <see cref="SampleIdsParameterId"/> is not in analysis sections list. </exception>
        public string[] GetSampleIds()
        {
            this.EnsureSampleIdsConfigured();
            // Fails with ArgumentException before the lookup when the sample-ID section isn't
            // configured.
            return this.GetTransformParameterDataById(this.SampleIdsParameterId).Data;
        }

        /// <summary> Gets the <see cref="double"/> value from a parameter identified by ID. </summary>
        /// <param name="id"> The s identifier. </param>
        /// <exception cref="ArgumentException"> Parameter could not be found </exception>
        /// <returns> </returns>
        public double GetParamEntry(string id)
        {
            var paramEntry = this.GetTransformParameterDataById(id);

            // Parses only the first data element, with the current culture. Empty data gives null,
            // TryParse fails, and the "not found" exception is thrown. Text that isn't a number
            // throws the same exception.
            if (!double.TryParse(paramEntry.Data.FirstOrDefault(), out var value))
                throw new ArgumentException($"Parameter {id} not found.");

            return value;
        }

        /// <summary> Determines whether this instance has an entry identified by id. </summary>
        /// <param name="id"> The identifier. </param>
        /// <returns> <c>true</c> if this instance has entry; otherwise, <c>false</c> </returns>
        public bool HasParamEntry(string id)
        {
            return this.headerDataById.HasSample(id);
        }

        /// <summary> Establishes an entry specified with the id to be a value. </summary>
        /// <param name="id"> The identifier. </param>
        /// <param name="value"> The value. </param>
        /// <exception cref="ArgumentException"> Parameter could not be found </exception>
        public void SetParamEntry(string id, string value)
        {
            // Matches the ID case-insensitively over all entries of every ParamEntrySection and
            // takes the first match. The data is then stored under the entry's own Id: "gain"
            // finds and stores "Gain".
            var ies = this.Sections
                .OfType<ParamEntrySection>()
                .SelectMany(x => x.Entries)
                .FirstOrDefault(x => x.Id.Equals(id, StringComparison.InvariantCultureIgnoreCase));

            if (ies == null)
                throw new ArgumentException($"Parameter {id} not found.");

            this.headerDataById.SetData(ies.Id, new[] { value });
            // The section record is built from the new value so listeners can refresh that row
            // after the data is stored.
            var tableRecord = this.CreateSectionDataRecord(ies, value);
            this.RaiseTransformParameterDataChanged(ies, tableRecord, false);
        }
        #endregion

        private void NotifySampleIdChanged(string sampleIdValue)
        {
            // The grid refresh is raised before SampleIdsUpdated, so subscribers to the event see
            // the grid record already issued.
            var refreshSampleIdDataGrid = this.CreateSectionDataRecord(this.SampleIdsHeader, sampleIdValue);
            this.RaiseTransformParameterDataChanged(this.SampleIdsHeader, refreshSampleIdDataGrid, false);
            this.RaiseSampleIdsUpdated();
        }

        private void RaiseSampleIdsUpdated()
        {
            // The handler is read into a local once, so an unsubscribe on another thread between
            // the null check and the call can't cause a null invoke.
            var ev = this.protocolChangedHandler;
            ev?.Invoke(this, EventArgs.Empty);
        }
    }
}
