/*
 * Supplies the property editor of an assay protocol with its combo-box lists and lookup data:
 * sample types and names, sample and matrix tables, matrices filtered by kind, container IDs,
 * kinetic positions, axis options and the output variables of earlier transforms. Everything is
 * read from the resolved AssayProtocolDataHub, either live through pass-through properties or from
 * lists cached when the hub's matrix-transform configuration is loaded. The constructor resolves
 * its services, builds the layout-based lists, calls UpdateMta once and then subscribes to hub
 * events. Each event handler rebuilds only the lists it affects and raises PropertyChanged with
 * the matching property name. Inside UpdateMta the order matters: Mta is set first,
 * MatrixCollection is built before the filtered matrix lists and Matrices is filled before the
 * custom sample-table columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NormeRex.Analysis.Matrices;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.PropertyGrid;

using FitParameter = NormeRex.CurveFits.Data.FitParameter;
using ILocalSettingsProvider = NormeRex.PlugIns.Configuration.ILocalSettingsProvider;

namespace NormeRex.Desktop.Analysis
{
    /// <summary>
    /// One object serves all of these context interfaces, so every consumer sees the same cached
    /// lists and the same PropertyChanged notifications.
    /// </summary>
    public class PropertyEditorExternalContext : IProtocolContext, IExternalContext, ICurveOverlayContext, IScriptContext, ITransformAnalysisContext, ILayoutContext, IUserSettingsContext
	{
		#region fields

		private readonly IDependencyContainer _container;
		private readonly IAssayData _assayData;
		private readonly ILog _log;
		private readonly IMacroReplacement _macroReplacement;
		private readonly ILocalSettingsProvider _localSettingsProvider;
		private readonly AssayProtocolDataHub _dataHub;
		/// <summary>
		/// Snapshot of the hub's matrix-transform configuration, set by UpdateMta; it stays null
		/// while the hub reports no plugin MTA.
		/// </summary>
		private MatrixTransformAnalysis _mta;
		private IEnumerable<CurveOverlayReport> _curveOverlays;
		IEnumerable<ISelectableItem> _sampleTypes;
		IEnumerable<ISelectableItem> _sampleTypesWithoutCalibrators;
		ISelectableValue[] _sampleTables;
		Dictionary<string, ISelectableValue[]> _sampleTableColumns;
		Dictionary<string, ISelectableValue[]> _sampleTableCustomColumns;
		IEnumerable<string> _sampleNames;
		ISelectableValue[] _matrixTables;
		IReadOnlyList<ISelectableValue<int>> _containerIds;
		IReadOnlyList<ISelectableItem> _matrices;
		private IEnumerable<ISelectableItem> _endpointMatrices;
		private IEnumerable<ISelectableItem> _endpointMatricesWithNA;
		private IEnumerable<ISelectableItem> _matricesAndNumericFields;
		private IEnumerable<ISelectableItem> _xyPlotValidMatrices;
		private IEnumerable<ISelectableItem> _calculatedMatrices;
		private IEnumerable<ISelectableValue> _usedKineticPositions;
		/// <summary>
		/// Built once in the constructor from Measurements and never refreshed afterwards.
		/// </summary>
		private readonly IReadOnlyList<ISelectableValue> _containerInclusionTypes;
		private readonly IReadOnlyList<ISelectableValue> _bestFitScoreMethodsTypes;
		private IMatrixCollection _matrixCollection;
		/// <summary>
		/// Set after the first successful UpdateMta, so later reloads of the configuration leave
		/// kinetic positions to the layout event handlers.
		/// </summary>
		private bool _usedKineticPositionsCached = false;

		/// <summary>
		/// Stays null until UpdateAxisOptions is called with a matrix.
		/// </summary>
		private IEnumerable<ISelectableItem> _axisOptions;

		/// <summary>
		/// GetTransformCurvesAsync offers a transform as a curve source only when its class name is
		/// in this array.
		/// </summary>
		static readonly ClassName[] AllowedTransforms = new ClassName[]
		{
			// The other model version's curve transforms (outlier-free and doublet means, inactivations, exclude extremes,
			// percents of untreated/control, multi-point compound/control, the calibrator) read as the model's fit transforms
			ClassName.StandardCurveFit,
			ClassName.StandardCurveFitFromLibrary,
			ClassName.GeneralCurveFit,
			ClassName.DoseResponseCurves
		};

		#endregion

		#region constructors

		/// <summary>
		/// Throws ArgumentNullException when container is null; every other dependency is resolved
		/// from it here.
		/// </summary>
		public PropertyEditorExternalContext(IDependencyContainer container)
		{
			_container = container ?? throw new ArgumentNullException("container");
			// Applicable to all objects
			_assayData = Container.Resolve<IAssayData>();
			_localSettingsProvider = Container.Resolve<ILocalSettingsProvider>();
			// The hub must be assigned before the lists below are built, because Layout,
			// Containers and Measurements all read through DataHub.
			_dataHub = Container.Resolve<AssayProtocolDataHub>();

			_macroReplacement = Container.Resolve<IMacroReplacement>();
			_log = Container.Resolve<ILog>();

			// Specific for parameter table
			SampleTypes = LayoutHelper.BuildSampleTypesCollection(Layout);
			// Reads Layout directly, not SampleTypes, so the two lists share only their source.
			SampleTypesWithoutCalibrators = GenerateSampleTypesWithoutCalibrators();
			SampleNames = GenerateSampleNames();
			_containerInclusionTypes = GetContainerInclusionTypes();
			// Materialized so the selectable items are created once and not again on each
			// enumeration.
			_bestFitScoreMethodsTypes = GetBestFitScoreMethodsTypes().ToArray();
			// Runs before any event is subscribed, so the initial lists are built without handlers
			// attached.
			UpdateMta();

			// Each layout event gets two handlers: this pair refreshes sample names, types and
			// container IDs, and the pair added below refreshes kinetic positions.
			DataHub.Layout.PlateDataContainerChanged += OnLayoutPlateDataContainerChanged;
			DataHub.Layout.UserLayoutChanged += OnLayoutUserLayoutChanged;
			DataHub.MatricesUnitsChanged += OnDataHubMatricesUnitsChanged;
			DataHub.XmlSourceUpdateRequired += OnDataHubXmlSourceUpdateRequired;
			DataHub.ContainerIDsChanged += UpdateContainerIDs;

			DataHub.Layout.UserLayoutChanged += OnDataHubLayoutUserLayoutChanged;
			DataHub.Layout.PlateDataContainerChanged += OnDataHubLayoutPlateDataContainerChanged;
		}

        /// <summary>
        /// Detaches the two layout handlers that update sample names, types and container IDs.
        /// </summary>
        ~PropertyEditorExternalContext()
        {
			DataHub.Layout.PlateDataContainerChanged -= OnLayoutPlateDataContainerChanged;
			DataHub.Layout.UserLayoutChanged -= OnLayoutUserLayoutChanged;
		}

        #endregion

        #region properties

        public string CurveFitFolder
        {
            // Yields null when no assay data was resolved.
            get { return AssayData?.CurvesFolderPath; }
        }

        public IEnumerable<CurveOverlayReport> CurveOverlays
        {
            get { return _curveOverlays; }
            private set { _curveOverlays = value; }
        }

        public IEnumerable<ScriptReport> Scripts
        {
            // Each read returns a fresh lazy sequence that queries the hub's configuration when
            // enumerated, not the cached Mta.
            get { return GetScriptsAsync(); }
        }

		/// <summary>
		/// Gets the dependency container.
		/// </summary>
		private IDependencyContainer Container
		{
			get
			{
				return _container;
			}
		}

		/// <summary>
		/// Gets the data related to assay protocols.
		/// </summary>
		private IAssayData AssayData
		{
			get
			{
				return _assayData;
			}
		}

		/// <summary>
		/// Gets the logging interface.
		/// </summary>
		private ILog Log
		{
			get
			{
				return _log;
			}
		}

		/// <summary>
		/// Gets the macro replacement utility.
		/// </summary>
		private IMacroReplacement MacroReplacement
		{
			get
			{
				return _macroReplacement;
			}
		}

		/// <summary>
		/// Gets the local settings provider.
		/// </summary>
		private ILocalSettingsProvider LocalSettingsProvider
		{
			get
			{
				return _localSettingsProvider;
			}
		}

        /// <summary>
        /// Gets the data from protocol data hub
        /// </summary>
        private AssayProtocolDataHub DataHub
        {
            get { return _dataHub; }
        }

        /// <summary>
        /// Layout, Containers and Measurements are live pass-throughs to the hub and are never
        /// cached here.
        /// </summary>
        public NormeRex.Data.Layout.LayoutDetails.Layout Layout => DataHub.Layout.CurrentLayout;

        public Containers<double> Containers => DataHub.Layout.ActiveContainerCollection;

        public SupportedMeasurements Measurements => DataHub.Measurements;


        /// <summary>
        /// When true, GenerateSampleNames builds names for a single container whatever the
        /// container count.
        /// </summary>
        private bool UsePlex => DataHub.Measurements.UsePlexContainers;

        public IReadOnlyList<string> PlateIDs
        {
            // Fetched from the hub on every access; GetContainerIdsAsync numbers these IDs from 1.
            get { return DataHub.GetContainerIDs(); }
        }

        /// <summary>
        /// Gets the matrix transform analysis configuration.
        /// </summary>
        public MatrixTransformAnalysis Mta
        {
            get
            {
                return _mta;
            }
            private set
            {
                _mta = value;
            }
        }


        /// <summary>
        /// Null whenever Mta, its Transforms element or the transform array is null.
        /// </summary>
        private Transform[] Transforms => Mta?.Transforms?.Transform;

        #region Lists for property editor combos

		/// <summary>
		/// The combo lists below have private setters; UpdateMta and the event handlers replace
		/// them and raise PropertyChanged one name at a time.
		/// </summary>
		public IEnumerable<ISelectableItem> SampleTypes
		{
			get { return _sampleTypes; }
			private set { _sampleTypes = value; }
		}

		public IEnumerable<ISelectableItem> SampleTypesWithoutCalibrators
		{
			get { return _sampleTypesWithoutCalibrators; }
			private set { _sampleTypesWithoutCalibrators = value; }
		}

		public ISelectableValue[] SampleTables
		{
			get { return _sampleTables; }
			private set { _sampleTables = value; }
		}

		public Dictionary<string, ISelectableValue[]> SampleTableColumns
		{
			get { return _sampleTableColumns; }
			private set { _sampleTableColumns = value; }
		}

		public Dictionary<string, ISelectableValue[]> SampleTableCustomColumns
		{
			get { return _sampleTableCustomColumns; }
			private set { _sampleTableCustomColumns = value; }
		}

		public IEnumerable<string> SampleNames
		{
			get { return _sampleNames; }
			private set { _sampleNames = value; }
		}

		public ISelectableValue[] MatrixTables
		{
			get { return _matrixTables; }
			private set { _matrixTables = value; }
		}

		public IReadOnlyList<ISelectableValue<int>> ContainerIds
		{
			get { return _containerIds; }
			private set { _containerIds = value; }
		}

		public IReadOnlyList<ISelectableItem> Matrices
		{
			get { return _matrices; }
			private set { _matrices = value; }
		}

        public IEnumerable<ISelectableItem> EndpointMatrices
        {
            get { return _endpointMatrices; }
            private set { _endpointMatrices = value; }
        }

		public IEnumerable<ISelectableItem> EndpointMatricesWithNA
		{
			get { return _endpointMatricesWithNA; }
			private set { _endpointMatricesWithNA = value; }
		}

		/// <summary>
		/// Unlike the neighbouring lists, this one has a public setter.
		/// </summary>
		public IEnumerable<ISelectableItem> MatricesAndNumericFields
		{
			get { return _matricesAndNumericFields; }
			set { _matricesAndNumericFields = value; }
		}

		/// <summary>
		/// Filled through IsCalculatedMatrix, which keeps matrices that are not endpoint, field or
		/// scan matrices.
		/// </summary>
		public IEnumerable<ISelectableItem> XYPlotValidMatrices
		{
			get { return _xyPlotValidMatrices; }
			private set { _xyPlotValidMatrices = value; }
		}

        /// <summary>
        /// Item values here are positions in Mta.Matrices written as strings, not matrix IDs.
        /// </summary>
        public IEnumerable<ISelectableItem> CalculatedMatrices
        {
            get { return _calculatedMatrices; }
            private set { _calculatedMatrices = value; }
        }

		/// <summary>
		/// Null when the layout has no containers; otherwise one item per used container position.
		/// </summary>
		public IEnumerable<ISelectableValue> UsedKineticPositions
		{
			get { return _usedKineticPositions; }
			private set { _usedKineticPositions = value; }
		}

        public IReadOnlyList<ISelectableValue> ContainerInclusionTypes
        {
            get
            {
                return _containerInclusionTypes;
            }
        }

		public IReadOnlyList<ISelectableValue> BestFitScoreMethodsTypes
		{
			get
			{
				return _bestFitScoreMethodsTypes;
			}
		}

        #endregion

        public IMatrixCollection MatrixCollection
        {
            get { return _matrixCollection; }
            private set { _matrixCollection = value; }
        }

        /// <summary>
        /// Gets the folder of the local script assemblies.
        /// </summary>
        public string LocalAssemblyFolderPath
        {
            get
            {
                // The script folder data is resolved again on every read.
                var scriptFolderData = Container.Resolve<IScriptFolderData>();
                return scriptFolderData.LocalAssembliesFolder;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Same value as CurveFitFolder, but AssayData is dereferenced without a null check.
        /// </summary>
        string ITransformAnalysisContext.CurvesFolderPath => AssayData.CurvesFolderPath;

        public string FontName
        {
            // Read live from the settings provider; OnFontSettingsChanged only announces that it
            // may have changed.
            get { return LocalSettingsProvider.ReportFontName; }
        }

        public double FontSize
        {
            get { return LocalSettingsProvider.ReportFontSize; }
        }

        public IEnumerable<ISelectableItem> AxisOptions
        {
            get { return _axisOptions; }
            private set { _axisOptions = value; }
        }

        /// <summary>
        /// Resolves a container in the container hierarchy for given type.
        /// </summary>
        /// <typeparam name="T">The specified container type.</typeparam>
        /// <returns>The instance of a container with given type.</returns>
        public T Resolve<T>()
        {
            // Delegates to the dependency container passed to the constructor.
            return Container.Resolve<T>();
        }

        /// <summary>
        /// Gets the transforms whose curves can be selected.
        /// </summary>
        public ISelectableValue<int>[] GetTransformCurves()
        {
            // Materializes the lazy query into an array; it is empty when the hub has no plugin
            // MTA or no transforms.
            return GetTransformCurvesAsync().ToArray();
        }

        /// <summary>
        /// Each fit parameter becomes a Selectable whose value is the parameter name and whose
        /// display text is its description.
        /// </summary>
        public ISelectableValue[] GetFitParameters(string fitMethodString, string expressionString)
        {
            var fitParameters = global::ImportWizard.CurveFitParameters.GetFitParameters(fitMethodString, expressionString);
            var selectableParameters = fitParameters.Select(fp => new Selectable(fp.Parameter, fp.Description)).ToArray();

            return selectableParameters;
        }


        /// <summary>
        /// Collects the fit-coefficient variables of the transforms before zTransformIndex, plus
        /// that transform itself when includeCurrentTransform is set. With index 2 and the flag
        /// off, transforms 0 and 1 give names such as "tov1.A" and "tov2.A". With the flag on,
        /// transform 2 is listed first and its names carry no prefix. It returns null when the
        /// configuration has no transform array.
        /// </summary>
        public IEnumerable<TransformOutputVariable> GetVariables(int zTransformIndex, bool includeCurrentTransform=false)
        {
            // && binds tighter than ||, so transform 0 gets an empty result only when the current
            // transform is excluded.
            if (!DataHub.GetIsPluginMTA() || zTransformIndex == 0 && !includeCurrentTransform)
                return Enumerable.Empty<TransformOutputVariable>();

            System.Predicate<int> predicate = includeCurrentTransform
                ? new System.Predicate<int>(index => index <= zTransformIndex)
                : (index => index < zTransformIndex);

            var xmlTransforms = DataHub.GetMTAConfig().Transforms.Transform;
            if (xmlTransforms == null) return null;
            // Ordering by a bool descending moves the current transform to the front, because true
            // sorts after false; the sort is stable, so the other transforms keep their index
            // order.
            var transformations = xmlTransforms.Select((tr,i)=>new {Transform = tr, Index = i})
                .OrderByDescending(tuple => tuple.Index==zTransformIndex)
                .Where(tuple => (predicate(tuple.Index)))
                .SelectMany(tuple => GetOutputVariables(tuple.Transform, tuple.Index, tuple.Index == zTransformIndex));

            return transformations;
        }

        /// <summary>
        /// The variable name is the FitParameterLabel text, such as "A" or "A.Sample1", prefixed
        /// with "tov" and the 1-based index for earlier transforms. For example, parameter A of
        /// transform index 1 becomes "tov2.A" with the description "A coefficient from 2. "
        /// followed by the transform's display name.
        /// </summary>
        IEnumerable<TransformOutputVariable> GetOutputVariables(Transform transform, int index, bool isSameTransform=false)
        {
            return
                GetFitParameters(transform)
                    .Select(parameterData => new
                    {
                        Name = string.Format("{0}{1}",(!isSameTransform) ? $"tov{index+1}." : "",parameterData),
                        Desc = $"{parameterData.Name} coefficient from {index+1}. {NormeRex.Data.MatrixTransform.TransformsInformation.DictionaryInfo[transform.ClassName].DisplayName}" + (string.IsNullOrEmpty(parameterData.SampleName)?"":$" - {parameterData.SampleName}") 
                    })
                    .Select(v=>(new TransformOutputVariable(v.Name,v.Desc,isSameTransform)));
        }

        /// <summary>
        /// Only transforms whose settings implement IFitSettings yield variables;
        /// DoseResponseCurves transforms also get labels for each sample type they use.
        /// </summary>
        IEnumerable<FitParameterLabel> GetFitParameters(Transform transform)
        {
            var settings = transform.Settings.Item as IFitSettings;
            if (settings == null)
                return Enumerable.Empty<FitParameterLabel>();

            var returnArray = GetFitParametersForFitSettings(settings).ToArray();

            if (transform.ClassName == ClassName.DoseResponseCurves)
            {
                var calibratorSettings = transform.Settings.Item as DoseResponseCurvesSettings;
                if (calibratorSettings != null)
                {
                    return AddFitParametersForCalibratorValue(calibratorSettings, returnArray);
                }
            }

            return returnArray;
        }

        /// <summary>
        /// The fit method is formatted to a string, and "-" stands in for the expression when the
        /// settings have no method. Each parameter expands to one label, or to four when its
        /// confidence interval is computed.
        /// </summary>
        IEnumerable<FitParameterLabel> GetFitParametersForFitSettings(IFitSettings fitSettings)
        {
                var fitParameters =
                    global::ImportWizard.CurveFitParameters.GetFitParameters(string.Format("{0}", fitSettings.FitMethod),
                        fitSettings.Method?.Expression ?? "-")
                               .SelectMany(FitParameterLabel.EnumerateFitParameterLabels);

            return fitParameters;
        }
        
        /// <summary>
        /// The result lists the base labels first, then every pairing of a base label with one of
        /// the types from ReadTypes. FitParameterLabel does not override equality, so Union
        /// compares references and every new label is kept.
        /// </summary>
        IEnumerable<FitParameterLabel> AddFitParametersForCalibratorValue(DoseResponseCurvesSettings settings, IReadOnlyList<FitParameterLabel> toArray)
        {
            var types = ReadTypes(settings);

            var byParameters =
                toArray.Union(
                    from param in toArray
                    from type in types
                    select new FitParameterLabel(param.Name, type));
            return byParameters;
        }

        IEnumerable<string> ReadTypes(DoseResponseCurvesSettings settings)
        {
            // Type holds a CSV list of sample type IDs; only sample groups of container 0 with one
            // of those IDs contribute names.
            var usedSampleTypes = settings.Type.ReadCsvToInts();

            // A null sample name becomes an empty string.
            var typeNames = Layout.SampleGroups(0).Where(sg => usedSampleTypes.Contains(sg.TypeId)).Select(sg => Layout.GetSampleName(sg, 0, UsePlex, null) ?? "");

            // The leading null entry pairs each parameter once with no sample name.
            return new string[] { null }.Concat(typeNames);
        }

        /// <summary>
        /// Materializes the report content items of the transform chosen by GetTransform.
        /// </summary>
        public ISelectableValue[] GetTransformReportItems(int zTransformIndex)
        {
            return GetTransformReportItemsAsync(zTransformIndex).ToArray();
        }

        /// <summary>
        /// Builds the Index/X/Y axis choices for a matrix, with a Z entry for scan matrices. The X
        /// label gets a unit suffix: Wavelength for spectral matrices, Distance for Z-focus scans,
        /// otherwise the X axis type when it is specified. A spectral matrix without a title gives
        /// "X (Wavelength)".
        /// </summary>
        public void UpdateAxisOptions(Matrix matrix)
        {
            var matrixType = matrix.Type == MatrixType.Spectral ?
                    " (Wavelength)" : matrix.Type == MatrixType.ZFocusScan ?
                    " (Distance)" : matrix.XAxisTypeSpecified ? (string.Format(" ({0})", matrix.XAxisType)) : "";

            // A non-empty axis title replaces whichever suffix was chosen above.
            if (!string.IsNullOrEmpty(matrix.XAxisTitle))
            {
                matrixType = " (" + matrix.XAxisTitle + ")";
            }

            var unitString = "X" + matrixType;
            var xyz = new List<SelectableItem>
            {
                new SelectableItem("Index", "Index"),
                new SelectableItem("X", unitString),
                new SelectableItem("Y", "Y")
            };
            if ((matrix.Type == MatrixType.Scan))
                xyz.Add(new SelectableItem("Z", "Z"));

            AxisOptions = xyz;
        }

        /// <summary>
        /// The font values are read live from the settings provider, so only the notification is
        /// needed here.
        /// </summary>
        internal void OnFontSettingsChanged()
        {
            RaisePropertyChanged("FontName");
            RaisePropertyChanged("FontSize");
        }

        /// <summary>
        /// Fires when a property value has changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs> PropertyChanged;

		#endregion

		#region private methods

		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event for a specific property name.
		/// </summary>
		/// <param name="propertyName">The name of property.</param>
		private void RaisePropertyChanged(string propertyName)
		{
			// The delegate is copied to a local first so that a handler removed between the null
			// check and the call cannot turn the call into a null dereference.
			var handler = PropertyChanged;

			if (handler == null)
				return;

			handler(this, new PropertyChangedEventArgs(propertyName));
		}

        /// <summary>
        /// Callback for changes in the plate data container: update the containers, plate IDs and sample names.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnLayoutPlateDataContainerChanged(object sender, PlateAllChangeEventArgs e)
        {
            // Sample names depend on the container count, so they are rebuilt together with the
            // container IDs.
            SampleNames = GenerateSampleNames();
            UpdateContainerIds();
            RaisePropertyChanged("Containers");
            RaisePropertyChanged("PlateIDs");
            RaisePropertyChanged("SampleNames");
        }

        /// <summary>
        /// Callback for changes in the layout: update the sample types and sample names.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnLayoutUserLayoutChanged(object sender, PlateLayoutChangedEventArgs e)
        {
            // Layout is announced before the lists are rebuilt; the lists are announced after.
            RaisePropertyChanged("Layout");
            SampleTypes = LayoutHelper.BuildSampleTypesCollection(Layout);
            SampleTypesWithoutCalibrators = GenerateSampleTypesWithoutCalibrators();
            SampleNames = GenerateSampleNames();
            RaisePropertyChanged("SampleNames");
            RaisePropertyChanged("SampleTypes");
            RaisePropertyChanged("SampleTypesWithoutCalibrators");
        }

        /// <summary>
        /// Callback for changes in the plate data container: update the used positions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDataHubLayoutPlateDataContainerChanged(object sender, PlateAllChangeEventArgs e)
        {
            // The second subscriber to this event; it only refreshes kinetic positions.
            UpdateUsedKineticPositions();
        }

        /// <summary>
        /// Callback for changes in the layout: update the used positions.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDataHubLayoutUserLayoutChanged(object sender, PlateLayoutChangedEventArgs e)
        {
            UpdateUsedKineticPositions();
        }

        /// <summary>
        /// Callback for matrix units change: update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDataHubMatricesUnitsChanged(object sender, EventArgs e)
        {
            // Forwards the hub's units change as a "Units" notification.
            RaisePropertyChanged("Units");
        }

        /// <summary>
        /// Callback for containerIDs change: update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		void UpdateContainerIDs(object sender, ContainerIDsChangedEventArgs e)
        {
            // Rebuilds the numbered ID list from the hub's current plate IDs before announcing
            // PlateIDs.
            UpdateContainerIds();
            RaisePropertyChanged("PlateIDs");
        }

        /// <summary>
        /// Callback for xml source update required: update.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnDataHubXmlSourceUpdateRequired(object sender, UpdateReason e)
        {
            // The configuration is reread and every list derived from it is rebuilt.
            UpdateMta();
        }


        /// <summary>
        /// Updates the lists based on the Xml configuration that is being edited.
        /// </summary>
        void UpdateMta()
        {
            // Does nothing when the hub has no plugin MTA. Any exception is logged and stops the
            // rebuild, so the lists assigned before the failure hold new values and the rest keep
            // their old ones.
            try
            {
                if (!DataHub.GetIsPluginMTA())
                    return;
                Mta = DataHub.GetMTAConfig();
                RaisePropertyChanged("Mta");

                // Must be built before the filtered matrix lists below, because GetRawMatrices
                // looks up display names in MatrixCollection.
                MatrixCollection = new MatrixCollectionBuilder(Measurements, Mta, Containers.CustomMatrixNames).Build();

                // The null-conditional chain leaves SampleTables null when the configuration has
                // no report or items.
                SampleTables = Mta?.Report?.Items?.OfType<SampleTableReport>().Select(SelectableBuilder.FromReport).ToArray();
                RaisePropertyChanged("SampleTables");

                MatrixTables = Mta?.Report?.Items?.OfType<MatrixTableReport>().Select(SelectableBuilder.FromReport).ToArray();
                RaisePropertyChanged("MatrixTables");

                UpdateContainerIds();

                // Must be filled before GetSampleTableCustomColumns, whose matrix columns take
                // their names from this list.
                Matrices = GetMatrices();
                // ToList runs each lazy filter now, so later reads of the lists do not re-read
                // Mta.
                EndpointMatrices = GetEndpointMatrices().ToList();
                // Appends an "(NA)" entry with value "Undefined" after the endpoint matrices.
                EndpointMatricesWithNA = EndpointMatrices.Union(new ISelectableItem[] { new SelectableItem("Undefined", "(NA)") });
                MatricesAndNumericFields = GetMatricesAndNumericFields().ToList();
                CalculatedMatrices = GetCalculatedMatrices().ToList();
                XYPlotValidMatrices = GetXYPlotValidMatrix().ToList();

                RaisePropertyChanged("Matrices");
                RaisePropertyChanged("EndpointMatrices");
                RaisePropertyChanged("CalculatedMatrices");
                RaisePropertyChanged("XYPlotValidMatrices");
                RaisePropertyChanged("MatrixCollection");

                var columnsMap = new SampleTableColumnsExtractor(DataHub.Layout.ActiveFieldContainersCollection, true).GetSampleTableColumns(Mta);
                SampleTableColumns = columnsMap.ToDictionary(pair => pair.Key, pair => pair.Value.Select(SelectableBuilder.SampleTableColumn).ToArray());
                RaisePropertyChanged("SampleTableColumns");

                SampleTableCustomColumns = GetSampleTableCustomColumns();
                RaisePropertyChanged("SampleTableCustomColumns");

                // Stays a lazy filter over the report items, so it reflects the report object each
                // time it is enumerated.
                CurveOverlays = Mta?.Report?.Items?.OfType<CurveOverlayReport>();
                RaisePropertyChanged("CurveOverlays");


                if (!_usedKineticPositionsCached)
                {
                    UpdateUsedKineticPositions();
                    _usedKineticPositionsCached = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Unable to parse MTA configuration.", ex);
            }
        }

        private void UpdateContainerIds()
        {
            ContainerIds = GetContainerIds();
        }

		ISelectableValue<int>[] GetContainerIds()
		{
			return GetContainerIdsAsync().ToArray();
		}

		/// <summary>
		/// Entry 0 always means the current container; the plate IDs follow from 1 upward. IDs "P1"
		/// and "P2" give (0,"&lt;Current&gt;"), (1,"P1"), (2,"P2").
		/// </summary>
		IEnumerable<ISelectableValue<int>> GetContainerIdsAsync()
		{
			yield return new Selectable<int>(0, "<Current>");
			string[] ids = PlateIDs.ToArray();
			for (int i = 0; i < ids.Length; i++)
			{
				yield return new Selectable<int>(i + 1, ids[i]);
			}
		}

		void UpdateUsedKineticPositions()
		{
			// Null, not an empty list, when the layout has no containers.
			UsedKineticPositions = !Layout.Containers.Any()
				? null
				: new List<ISelectableValue>(GetUsedPositionsAsync());
			RaisePropertyChanged("UsedKineticPositions");
		}

        IEnumerable<Selectable> GetUsedPositionsAsync()
        {
            foreach (var containerName in Layout.GetUsedContainerPositions())
            {
                yield return new Selectable(containerName, null);
            }
        }

		IEnumerable<string> GenerateSampleNames()
		{
			// Plex mode builds names for a single container; otherwise one set is built per
			// container.
			int numContainers = UsePlex ? 1 : Containers.NumContainers;
			return Layout.BuildSampleNames(numContainers);
		}

		IEnumerable<ISelectableItem> GenerateSampleTypesWithoutCalibrators()
		{
			// Lazy query that leaves out sample types with Id 1 or below and calibrator types; it
			// yields null when there is no layout.
			return Layout?.SampleTypes
				.Where(sampleType => sampleType.Id > 1 && sampleType.InherentType != InherentType.Calibrator)
				.Select(sampleType => SelectableBuilder.SampleType(sampleType));
		}

		/// <summary>
		/// Lists raw matrices that are not calculated, then every transform output matrix.
		/// </summary>
		IReadOnlyList<ISelectableItem> GetMatrices()
		{
			List<ISelectableItem> result = new List<ISelectableItem>();
			if (Mta?.Raw == null) return result;
			for (int i = 0; i < Mta.Raw.Length; i++)
			{
				if (Mta.Raw[i].Type != RawMatrixType.Calculated)
				{ 
					// When a raw matrix has no name, the name at the same index in the container's
					// matrix-name list is used, so that list must be at least as long as Mta.Raw.
					var name = Mta.Raw[i].Name ?? Containers.NamesOfMatrices[i];
					result.Add(new SelectableItem(Mta.Raw[i].Id, name));
				}
			}

			if (Mta.Transforms?.Transform == null) return result;
			result.AddRange(Mta.Transforms.Transform.SelectMany(tr => tr.Matrices.Output
				.Select(outMatrix => new SelectableItem(outMatrix.Id, outMatrix.Name))));
			return result;
		}

	    IEnumerable<ISelectableItem> GetEndpointMatrices()
	    {
			return GetFilteredMatrices(IsEndpointMatrix);
	    }


	    IEnumerable<ISelectableItem> GetXYPlotValidMatrix()
	    {
		    return GetFilteredMatrices(IsCalculatedMatrix);
	    }

	    IEnumerable<ISelectableItem> GetMatricesAndNumericFields()
	    {
		    return GetFilteredMatrices(IsNumericFieldMatrix);
	    }

		/// <summary>
		/// Raw matrices are filtered by their own type and field type; transform outputs are
		/// filtered by the output types registered for the transform class. The index i pairs each
		/// output type with the output matrix at the same position.
		/// </summary>
		IEnumerable<ISelectableItem> GetFilteredMatrices(Func<MatrixType, MatrixFieldType, bool> predicate)
		{
			if (predicate == null) throw new ArgumentNullException("predicate");
			if (Mta?.Raw == null) yield break;
			foreach (var matrix in GetRawMatrices(predicate))
				yield return matrix;

			if (Mta?.Transforms?.Transform == null) yield break;
			foreach (var transform in Mta.Transforms.Transform)
			{
				var outputMatrixTypes = TransformsInformation.DictionaryInfo[transform.ClassName].OutputMatrixTypes;
				for (int i = 0; i < outputMatrixTypes.Count; i++)
				{
					// Transform outputs carry no field type, so the predicate sees
					// MatrixFieldType.NotDefined for them.
					if (!predicate(outputMatrixTypes[i], MatrixFieldType.NotDefined)) continue;
					var outputMatrix = transform.Matrices.Output[i];
					yield return new SelectableItem(outputMatrix.Id, outputMatrix.Name);
				}
			}
		}

		/// <summary>
		/// Mta.Raw must be non-null and MatrixCollection must already be built for the current Mta,
		/// because display names come from the collection and not from the raw entry.
		/// </summary>
		IEnumerable<ISelectableItem> GetRawMatrices(Func<MatrixType, MatrixFieldType, bool> predicate)
		{
			if (predicate == null) throw new ArgumentNullException("predicate");
			foreach (var matrix in Mta.Raw)
			{
				if (!predicate(matrix.Type.ToAssayMatrixType(), matrix.FieldType.ToAssayMatrixFieldType()))
					continue;
				string id = matrix.Id;
				string name = MatrixCollection[id].Name;
				yield return new SelectableItem(id, name);
			}
		}

		/// <summary>
		/// The value of each output is its position in Mta.Matrices as reported by IndexWhere,
		/// written as a string. The name comes from the first output matrix with the same ID.
		/// </summary>
		IEnumerable<ISelectableItem> GetCalculatedMatrices()
		{
			if (Mta?.Transforms?.Transform == null)
				yield break;

			foreach (var outputId in Mta.Transforms.Transform.SelectMany(tr => tr.Matrices.Output.Select(outMatrix => outMatrix.Id)))
			{
				var matrixIndex = LINQWhereExtensions.IndexWhere(Mta.Matrices, matrixSettings => matrixSettings.Id == outputId).ToString();
				var name = Mta.Transforms.Transform.SelectMany(tr => tr.Matrices.Output)
					.FirstOrDefault(outMatrix => outMatrix.Id == outputId)?.Name;
				yield return new SelectableItem(matrixIndex, name);
			}
		}

		/// <summary>
		/// Endpoint matrices always qualify; field matrices qualify only when numeric. Transform
		/// outputs carry NotDefined, so field-type outputs are left out.
		/// </summary>
		internal static bool IsEndpointMatrix(MatrixType type, MatrixFieldType fieldType)
		{
			return type == MatrixType.Endpoint || (type == MatrixType.Field && fieldType == MatrixFieldType.Numeric);
		}

		/// <summary>
		/// The field type is ignored; only endpoint, field and scan matrices are rejected.
		/// </summary>
		internal static bool IsCalculatedMatrix(MatrixType type, MatrixFieldType fieldType)
		{
			return type != MatrixType.Endpoint && type != MatrixType.Field && type != MatrixType.Scan;
		}

		/// <summary>
		/// A defined field type is enough to qualify. Otherwise scan and field matrices are
		/// rejected: a field matrix with NotDefined gives false, while an endpoint matrix with
		/// NotDefined gives true.
		/// </summary>
		internal static bool IsNumericFieldMatrix(MatrixType type, MatrixFieldType fieldType)
		{
			return fieldType != MatrixFieldType.NotDefined || (type != MatrixType.Scan && type != MatrixType.Field);
		}

		/// <summary>
		/// Item values are 1-based positions in the full transform array, so skipped transforms
		/// leave gaps. For example, [another class, StandardCurveFit] gives only (2, "2. " followed
		/// by the display name).
		/// </summary>
		IEnumerable<ISelectableValue<int>> GetTransformCurvesAsync()
		{
			if (!DataHub.GetIsPluginMTA())
				yield break;

			var mta = DataHub.GetMTAConfig();


			// A lifted comparison with null is false, so this also exits when any link of the
			// chain is null.
			if (!(mta?.Transforms?.Transform?.Length > 0))
			{
				yield break;
			}

			for (int i = 0; i < mta.Transforms.Transform.Length; i++)
			{
				var item = mta.Transforms.Transform[i].ClassName;
				if (!AllowedTransforms.Contains(item))
					continue;
				var displayName = String.Format("{0}. {1}",i+1,TransformsInformation.DictionaryInfo[item].DisplayName);

				yield return new Selectable<int>(i + 1, displayName);
			}
		}

        #endregion

        /// <summary>
        /// The index is bounds-checked against the full transform array but is then applied to the
        /// transforms that have report content. With [A without content, B, C], index 1 selects C,
        /// and a valid index past the last transform with content gives null.
        /// </summary>
        Transform GetTransform(int transformIndex)
        {
            return ((Transforms == null) || (transformIndex < 0) ||
                    (transformIndex >= Transforms.Length))
                ? null
                : Mta.Transforms.Transform.Where(x => x.ReportContent?.Item?.Any() == true).Skip(transformIndex).FirstOrDefault();
        }

        /// <summary>
        /// Reads the hub's configuration at enumeration time and yields each script report item in
        /// order.
        /// </summary>
        IEnumerable<ScriptReport> GetScriptsAsync()
        {
            if (!DataHub.GetIsPluginMTA())
                yield break;

            var mta = DataHub.GetMTAConfig();
            var scripts = mta?.Report?.Items?.OfType<ScriptReport>().ToArray();
            if ((scripts == null) || (scripts.Length <= 0))
            {
                yield break;
            }

            foreach (var script in scripts)
            {
                yield return script;
            }
        }

		/// <summary>
		/// Gets the container inclusion options.
		/// </summary>
	    IReadOnlyList<ISelectableValue> GetContainerInclusionTypes()
	    {
		    // The option labels use the container naming helper's word for plex or rack
		    // measurements, while the values stay Default, All, First and Last.
		    string containerType = ContainerNamingHelper.GetContainerName(Measurements.UsePlexContainers, Measurements.IsRack);
		    return new List<ISelectableValue>
		    {
			    new SelectableItem("Default", "(Default)"),
			    new SelectableItem("All", "Each " + containerType),
			    new SelectableItem("First", "First " + containerType),
			    new SelectableItem("Last", "Last " + containerType)
		    };
	    }

	    IEnumerable<ISelectableValue> GetBestFitScoreMethodsTypes()
	    {
		    // Each key becomes an item value and each dictionary value becomes its display text.
		    var bestFitDict = BestFitScoreMethods.DefaultBestFitScoreMethodTypes;
		    return bestFitDict.Select(pair => new SelectableItem(pair.Key, pair.Value));
	    }

		Dictionary<string, ISelectableValue[]> GetSampleTableCustomColumns()
	    {
	        var report = Mta.Report;
	        // Mta is dereferenced directly, so this relies on UpdateMta having set it before the
	        // call.
	        if (report == null) return new Dictionary<string, ISelectableValue[]>();
	        IEnumerable<SampleTableCustomColumnsReport> customColumns = report.Items?.OfType<SampleTableCustomColumnsReport>();
		    if (customColumns == null) customColumns = Enumerable.Empty<SampleTableCustomColumnsReport>();
		    // Keyed by report Id; ToDictionary throws ArgumentException when two reports share an
		    // Id.
		    return customColumns.ToDictionary(cc => cc.Id, GetSampleTableCustomColumn);
	    }

	    private ISelectableValue[] GetSampleTableCustomColumn(SampleTableCustomColumnsReport parameterColumn)
	    {
		    // Each column is keyed by its hash code as a string, and its Value is its 1-based
		    // position, so the third item gets "3".
		    return
			    parameterColumn.Items.Select((pc, index) => SelectableBuilder.SampleTableColumn(new SampleTableColumn(pc.GetHashCode().ToString(),GetColumnName(pc))
		    {
			    Value = $"{index+1}"
		    })).ToArray();
	    }

	    string GetColumnName(SampleTableColumnBase pc)
	    {
			// An explicit column name always wins over the name derived from the column type.
			return pc.Name??GetColumnName2(pc);
	    }

	    /// <summary>
	    /// Column kinds are tested in this order; an unknown kind, or a missing matrix or content
	    /// ID, gives an empty string.
	    /// </summary>
	    string GetColumnName2(SampleTableColumnBase pc)
	    {
		    MatrixColumn matrixCol;
		    PositionColumn posCol;
		    TransformContentColumn contCol;

		    string result;
		    if ((matrixCol = pc as MatrixColumn) != null)
		    {
			    result = GetMatrixName(matrixCol.MatrixId) ?? "";
		    }
		    else if ((posCol = pc as PositionColumn) != null)
		    {
			    // Position columns show "Number" for the Column type and "Positions" for every
			    // other type.
			    result = posCol.Type == PositionColumnType.Column ? "Number" : "Positions";
		    }
		    else if ((pc as QualificationColumn) != null)
		    {
			    result = "Qualification";
		    }
		    else if ((pc as SampleColumn) != null)
		    {
			    result = "Sample";
		    }
		    else if ((contCol = pc as TransformContentColumn) != null)
		    {
			    result = contCol.TransformContentId ?? "";
		    }
            else
		    {
			    result = "";
		    }
		    return result;
	    }

	    string GetMatrixName(string matrixId)
	    {
		    // Matches the matrix ID against item values ignoring case, and falls back to the ID
		    // itself when no item matches.
		    var matrixInfo = Matrices.FirstOrDefault(im => string.Equals(matrixId, im.Value, StringComparison.OrdinalIgnoreCase));
		    return matrixInfo?.DisplayName ?? matrixId;
	    }

	    IEnumerable<ISelectableValue> GetTransformReportItemsAsync(int zTransformIndex)
		{
			Transform transform = GetTransform(zTransformIndex);
			if (transform == null)
			{
				yield break;
			}
			// The transform's display name is passed to each content item so the selectable text
			// can name its source.
			var transformName = TransformsInformation.DictionaryInfo[transform.ClassName].DisplayName;
			var reportContent = transform.ReportContent?.Item ?? Enumerable.Empty<TransformContentItem>();
			foreach (var item in reportContent)
			{
				yield return SelectableBuilder.ContentItem(item, zTransformIndex, transformName);
			}
		}

        /// <summary>
        /// A fit parameter name with an optional sample name; ToString gives "Name" or
        /// "Name.Sample", and that text becomes a variable name.
        /// </summary>
        private class FitParameterLabel
        {
            private readonly string _name;
            private readonly string _sampleName;

            public FitParameterLabel(string name, string sampleName = null)
            {
                _name = name;
                _sampleName = sampleName;
            }

            public string Name
            {
                get { return _name; }
            }

            public string SampleName
            {
                get { return _sampleName; }
            }

            public override string ToString()
            {
                return Name + (!string.IsNullOrEmpty(SampleName) ? "." + SampleName : "");
            }

            /// <summary>
            /// A parameter EC50 with a computed confidence interval gives EC50, EC50_ciu, EC50_cil
            /// and EC50_cic; without one it gives only EC50.
            /// </summary>
            public static IEnumerable<FitParameterLabel> EnumerateFitParameterLabels(FitParameter fitParameter)
            {
                yield return new FitParameterLabel(fitParameter.Parameter);
                if (!fitParameter.ConfidenceInterval.IsComputed)
                    yield break;
                yield return new FitParameterLabel(fitParameter.Parameter + "_ciu");
                yield return new FitParameterLabel(fitParameter.Parameter + "_cil");
                yield return new FitParameterLabel(fitParameter.Parameter + "_cic");
            }
        }
    }
}
