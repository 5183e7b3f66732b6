using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Rack;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Desktop.QuickProtocolEditor.Core
{
    public sealed class LayoutManager
    {
        private readonly ISecurityManagerClient _enhancedSecurity;

        private readonly ILog _log;

        private ConfigParameters _configParameters;

        private assayLayouts _layoutDetails;

        private BaseLayout _currentLayout;

        private Containers<double> _activeContainerCollection;

        private FieldContainers _activeFieldContainersCollection;

        private bool _isInMultipleContainerMode;

        /// <summary>Initializes a new instance of the
        /// <see cref="LayoutManager" /> class.</summary>
        /// <param name="enhancedSecurity">The enhanced security.</param>
        /// <param name="log">The log.</param>
        internal LayoutManager(ISecurityManagerClient enhancedSecurity, ILog log)
        {
            // The name given to the exception is "security", not the parameter name.
            _enhancedSecurity = enhancedSecurity
                ?? throw new ArgumentNullException("security");

            _log = log
                ?? throw new ArgumentNullException(nameof(log));
        }

        /// <summary>
        /// Gets the enhanced security.
        /// </summary>
        /// <value>
        /// The enhanced security.
        /// </value>
        private ISecurityManagerClient EnhancedSecurity =>
            this._enhancedSecurity;

        /// <summary>Gets the log.</summary>
        private ILog Log =>
            this._log;

        /// <summary>Gets
        /// <see cref="assayLayouts" /> object.</summary>
        /// <value>The
        /// <see cref="assayLayouts" />.</value>
        public assayLayouts LayoutDetails
        {
            get =>
                this._layoutDetails;
            private set =>
                this._layoutDetails = value;
        }

        /// <summary>Gets the current layout.</summary>
        /// <value>The current layout.</value>
        public NormeRex.Data.Layout.LayoutDetails.Layout CurrentLayout =>
            this._currentLayout.ToLayoutSequence(this.ActiveContainerCollection.NumPositions);

        /// <summary>Gets the active container
        /// collection.</summary>
        /// <value>The container.</value>
        public Containers<double> ActiveContainerCollection
        {
            get =>
                this._activeContainerCollection;
            private set =>
                this._activeContainerCollection = value;
        }

        /// <summary>Gets the double field
        /// container active container collection.</summary>
        /// <value>The active field containers collection.</value>
        public FieldContainers ActiveFieldContainersCollection
        {
            get =>
                this._activeFieldContainersCollection;
            private set =>
                this._activeFieldContainersCollection = value;
        }

        /// <summary>Gets a value indicating
        /// whether this instance is in multiple container
        /// mode.</summary>
        /// <value>
        ///   <see cref="bool" />
        ///   <c>true</c> if in multiple container
        /// mode; otherwise
        ///   <see cref="bool" />
        ///   <c>false</c>.</value>
        public bool IsInMultipleContainerMode
        {
            get =>
                this._isInMultipleContainerMode;
            private set =>
                this._isInMultipleContainerMode = value;
        }

        /// <summary>Applies any changes required to the configuration.</summary>
        /// <param name="parameters"></param>
        public void ApplyConfiguration(ConfigParameters parameters)
        {
            // LayoutDetails is taken from parameters, so parameters must not be null.
            this._configParameters = parameters;
            this.LayoutDetails = this._configParameters.LayoutDetails;
        }

        /// <summary>Updates the current layout.</summary>
        /// <param name="layout">The
        /// layout.</param>
        public void UpdateCurrentLayout(BaseLayout layout)
        {
            // This is logged on every call, even when layout is null.
            Log.Debug("User layout has changed.", LogTags.User);

            if (layout != null)
            {
                // No audit entry is written for the first layout or when the layout is cleared to
                // null. Only a change from one layout to another is recorded, with both summaries.
                if (_currentLayout != null)
                {
                    var details = $"Layout changed from " +
                        $"{_currentLayout.ConvertToSummaryData()}" +
                        $" to {layout.ConvertToSummaryData()}";
                    EnhancedSecurity.AddAuditTrailEntryOperation("ChangeLayout", details);
                }
            }

            // The layout is stored whether or not an audit entry was written, so null clears the
            // current layout.
            this._currentLayout = layout;
        }

        /// <summary>Updates the plate container.</summary>
        /// <param name="containers">The container.</param>
        /// <param name="forceMultipleContainerMode">
        ///   <c>true</c> if
        /// [force multiple container mode]; otherwise
        /// <see cref="bool" />
        ///   <c>false</c>.</param>
        /// <param name="supportedMeasurements"></param>
        /// <param name="meta"></param>
        /// <param name="avoidLongRunningMarkers">Some processes create long
        /// running markers to match tips that are unreliable or absent.
        /// This property allows you to override the built-in default and
        /// prohibit the operation</param>
        public void UpdatePlateContainer(Containers<double> containers,
            bool forceMultipleContainerMode,
            SupportedMeasurements supportedMeasurements,
            IEnumerable<PlugIns.ImportMethod.MetaData> meta = null,
            bool avoidLongRunningMarkers = false)
        {
            // Stored first, so the resize below and the mode check use the new collection. Null is
            // accepted and skips the resize.
            this.ActiveContainerCollection = containers;

            // Ensure container sizes match as depth property may have changed
            if (this.ActiveFieldContainersCollection != null)
            {
                if (this.ActiveContainerCollection != null)
                {
                    // Both sizes come from the new collection: the matrices use its NumPositions
                    // and the containers use its Count. The returned values are not used.
                    var resized = this.ActiveFieldContainersCollection.ResizeMatrices(
                        supportedMeasurements,
                        this.ActiveContainerCollection.NumPositions);

                    var resizedC = this.ActiveFieldContainersCollection.ResizeContainers(
                        supportedMeasurements,
                        this.ActiveContainerCollection.Count);
                }
            }

            // Multiple container mode is on when forced, or when the new collection holds more
            // than one container. A null collection counts as single mode unless forced.
            this.IsInMultipleContainerMode = forceMultipleContainerMode ||
                                             (this.ActiveContainerCollection != null &&
                                              this.ActiveContainerCollection.Count > 1);
        }

        /// <summary>
        /// Updates the double field container
        /// containers.
        /// </summary>
        /// <param name="containers">The
        /// container.</param>
        public void UpdateFieldContainerOutput(FieldContainers containers)
        {
            this.ActiveFieldContainersCollection = containers;
        }

        /// <summary>
        /// Transfers the flagged positions
        /// back to the active container collection
        /// so as to persist between
        /// accesses</summary>
        /// <param name="flaggedPositions">the
        /// flagged positions</param>
        public void PopulateFlaggedPositions(Dictionary<int, Dictionary<int, int[]>>
            flaggedPositions)
        {
            // No containers means there is nothing to flag, and the call does nothing.
            if (this.ActiveContainerCollection == null)
                return;

            // Container and matrix indexes here are zero-based, but the keys in flaggedPositions
            // are one-based, so container i is looked up as i + 1 and matrix j as j + 1.
            for (var i = 0; i < this.ActiveContainerCollection.Count; i++)
            {
                for (var j = 0; j < this.ActiveContainerCollection[i].Count; j++)
                {
                    // The default { 0 } cannot match any position, because p + 1 is always at
                    // least 1. So every point in a matrix with no entry is unflagged, and a flag
                    // set earlier is cleared.
                    var positions = new[] { 0 };

                    if (flaggedPositions.ContainsKey(i + 1))
                    {
                        if (flaggedPositions[i + 1].ContainsKey(j + 1))
                        {
                            positions = flaggedPositions[i + 1][j + 1];
                        }
                    }

                    var temp = this.ActiveContainerCollection[i][j].AsEnumerable().ToList();

                    for (var p = 0; p < temp.Count; p++)
                    {
                        // Positions in the array are also one-based. Every point is overwritten,
                        // flagged only if its number is listed, so an empty array clears every
                        // flag in that matrix.
                        temp[p].IsFlagged = positions.Contains(p + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Transfers the flagged positions
        /// back to the active container collection
        /// so as to persist between
        /// accesses
        /// </summary>
        /// <param name="flaggedPoints">The flagged points.</param>
        public void PopulateFlaggedPoints(IEnumerable<DataPointReference> flaggedPoints)
        {
            // Without a container collection the flagged points are ignored.
            if (this.ActiveContainerCollection == null)
                return;

            foreach (var dpr in flaggedPoints)
            {
                // Only the matrix index is checked against NumMatrices. Container, Position and
                // Point are used as given.
                if (this.ActiveContainerCollection.NumMatrices > dpr.Matrix)
                {
                    // ElementAtOrDefault returns null for a container index out of range, and the
                    // ?. then gives a null matrix.
                    var container = this.ActiveContainerCollection
                                        .ElementAtOrDefault(dpr.Container);
                    var matrix = container?[dpr.Matrix];
                    var p1 = matrix.As1D();

                    if (p1 != null)
                    {
                        // Each point is replaced by a new one that keeps its value and has the
                        // flag set, rather than being changed in place. A 1D matrix is handled
                        // here, and continue skips the 2D path.
                        var point = p1[dpr.Position][dpr.Point];
                        p1[dpr.Position][dpr.Point] = new Point1D<double>(point.Value, true);
                        continue;
                    }

                    var p2 = matrix.As2D();

                    if (p2 != null)
                    {
                        // Same for a 2D matrix: X and Y are kept and the flag is set.
                        var point = p2[dpr.Position][dpr.Point];
                        p2[dpr.Position][dpr.Point] =
                            new Point2D<double>(point.X, point.Y, true);
                    }
                }
            }
        }
    }
}
