/*
 * Wraps a matrix definition and its settings as a view of one matrix within a collection,
 * answering per-container questions about name, units and title. GetDefinition and GetSettings
 * hand out clones, so callers cannot change the wrapped objects through them. Units come from the
 * caller unless the given provider is null or empty, in which case they are built from the
 * settings, falling back to the definition's units. A container can be excluded, which replaces
 * the matrix name there with a substitute.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assays
{
    internal class MatrixFacade : MarshalByRefObject, IMatrixFacade
    {
        IMatrixCollection _collection;
        private readonly NormeRex.Data.Xml.Matrix _definition;
        private readonly MatrixSettings _settings;
        private readonly UnitsProvider _units;
        private string _flagLabel;
        private bool _isRaw;

        private MatrixFacade(NormeRex.Data.Xml.Matrix definition, MatrixSettings settings, UnitsProvider units)
        {
            _definition = definition ?? throw new ArgumentNullException(nameof(definition));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _units = units == null || units.HasNoUnits()
                ? CreateUnits()
                : units;
        }

        private IMatrixCollection Collection { get => _collection; set => _collection = value; }
        private Dictionary<int, string> ExcludedMatrixNames { get; } = new Dictionary<int, string>();

        private NormeRex.Data.Xml.Matrix Definition => _definition;

        private MatrixSettings Settings => _settings;

        internal UnitsProvider Units => _units;

        /// <summary>
        /// Stays -1 until SetCollection has been called.
        /// </summary>
        public int ZIndex => Collection?.GetIndex(this) ?? -1;

        public string Id => Definition.Id;
        public string Name => Definition.Name;
        public MatrixType Type => Definition.Type;
        public MatrixFieldType FieldType => Definition.FieldType;

        public string FlagLabel { get => _flagLabel; internal set => _flagLabel = value; }
        public bool IsRaw { get => _isRaw; private set => _isRaw = value; }

        /// <summary>
        /// The settings' formatting wins when present, and each read clones the settings first.
        /// </summary>
        public MatrixNumericalFormatting NumericalFormatting => GetSettings().NumericalFormatting
            ?.Convert()
            ?? Definition.NumericalFormatting;

        /// <summary>
        /// Defaults to Seconds when the definition does not mark its time view type as specified.
        /// </summary>
        public MatrixXAxisTimeViewType TimeScale => Definition.XAxisTimeViewTypeSpecified
            ? Definition.XAxisTimeViewType
            : MatrixXAxisTimeViewType.Seconds;

        internal static MatrixFacade CreateRaw(NormeRex.Data.Xml.Matrix definition, MatrixSettings settings) =>
            new(definition, settings, TransformSetHolder.TransformSetInstance) { IsRaw = true };

        internal static MatrixFacade Create(NormeRex.Data.Xml.Matrix definition, MatrixSettings settings, UnitsProvider units) =>
            new(definition, settings, units) { IsRaw = false };

        private UnitsProvider CreateUnits() => new(Settings.Units.GetValueOrDefault(Definition.Units));

        internal void SetCollection(IMatrixCollection collection) => Collection =
            collection ?? throw new ArgumentNullException(nameof(collection));

        public NormeRex.Data.Xml.Matrix GetDefinition() => Definition.Clone();

        public MatrixSettings GetSettings() => Settings.Clone();

        /// <summary>
        /// Excluded containers show their substitute name; all others show Name, or Id when Name is
        /// null.
        /// </summary>
        public string GetName(int zContainerIndex) => !ExcludedMatrixNames.ContainsKey(zContainerIndex)
            ? Name ?? Id
            : ExcludedMatrixNames[zContainerIndex];

        public bool IsExcluded(int zContainerIndex) => ExcludedMatrixNames.ContainsKey(zContainerIndex);

        public MatrixAxis GetAxis(int zAxisIndex) => Definition.Axes?.ElementAtOrDefault(zAxisIndex);

        /// <summary>
        /// Excluding the same container again overwrites the earlier substitute.
        /// </summary>
        public void Exclude(int zContainerIndex, string substituteName) => ExcludedMatrixNames[zContainerIndex] = (substituteName);

        public string GetTitle(int zContainerIndex)
        {
            var name = GetName(zContainerIndex);
            var units = Units.GetUnitsForContainer(zContainerIndex);

            // Example: name "Flow" with units "l/s" gives "Flow" and "(l/s)" on two lines, while
            // empty units give just "Flow".
            return string.IsNullOrEmpty(units)
                ? name
                : $"{name}\n({units})";
        }

        public string GetUnits(int zContainerIndex) => Units.GetUnitsForContainer(zContainerIndex);
    }
}
