/*
 * Builds a SampleTableData from a data context. Each Build call stores the context, builds a fresh
 * schema from it, creates default values when the caller gives none, and loads the values into a
 * SampleDataCollection keyed by schema entry. It then emits the values in schema order, and the
 * subclass names any entry that has no loaded value. The context, schema and collection are kept
 * on the instance, and each Build call overwrites them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;

namespace App.SampleTables
{
    internal abstract partial class SampleTableBuilderBase : ISampleDataBuilder
    {
        #region Properties

        private readonly ParamTableDetails _details;
        /// <summary>
        /// One collection serves every Build call, and it rebuilds its sample map on each SetData.
        /// </summary>
        private readonly SampleDataCollection _dataCollection = new SampleDataCollection();

        private ISampleDataContext _context;
        private readonly SampleSchemaBuilder _schemaBuilder;
        private SampleSchema _schema;

        protected SampleTableBuilderBase(ParamTableDetails details)
        {
            if (details is null) throw new ArgumentNullException(nameof(details));

            _details = details;
            // Uses the Details property, so _details must be assigned first.
            _schemaBuilder = new SampleSchemaBuilder(Details);
        }
        private ParamTableDetails Details => _details;
        private ISampleDataContext Context
        {
            get => _context;
            set => _context = value;
        }

        /// <summary>
        /// Null until Build assigns a context, so CreateDefaultValues and GetSampleName can only
        /// run inside Build, with a context whose Layout is set.
        /// </summary>
        protected NormeRex.Data.Layout.LayoutDetails.Layout ActiveLayout => Context?.Layout;
        /// <summary>
        /// With no context, this falls back to a single container.
        /// </summary>
        private int ContainerCount => Context?.ContainerCount ?? 1;
        private SampleSchemaBuilder SchemaBuilder => _schemaBuilder;

        protected SampleSchema Schema
        {
            get => _schema;
            private set => _schema = value;
        }

        private SampleDataCollection DataCollection => _dataCollection;

        #endregion


        #region Methods

        /// <summary>
        /// The schema is built from this context first, so the default values and the loaded
        /// values pair with it and not with the schema of a previous call.
        /// </summary>
        public SampleTableData Build(ISampleDataContext context, string[] currentValues = null)
        {
            if (context is null) throw new ArgumentNullException(nameof(context));
            Context = context;
            Schema = SchemaBuilder.Build(context);

            // The default values are built from the layout and depend on Context and Schema being
            // assigned just above.
            if (currentValues == null) currentValues = CreateDefaultValues();

            // Setting the schema before the data lets the map pair value i with the i-th schema
            // entry. A null array, such as the single-type override returns for several types,
            // leaves the map empty.
            loadDataCollectionValues(currentValues);

            return new SampleTableData(
                orderedValues: orderedSchemaValues(),
                columnCount: collectionColumnCount(),
                sampleIndex: currentSampleIndex()
            );
        }

        private void loadDataCollectionValues(string[] values)
        {
            DataCollection.SetSchema(Schema);
            DataCollection.SetData(values);
        }

        /// <summary>
        /// The schema is applied again; the values were already paired with it while loading.
        /// </summary>
        private string[] orderedSchemaValues()
        {
            // The map is still filled from loading, so SetSchema only stores the schema and keeps
            // the existing pairing.
            DataCollection.SetSchema(Schema);
            return orderedValues().ToArray();
        }

        #endregion


        #region Virtual Methods

        protected virtual string[] CreateDefaultValues()
        {
            // The layout turns the details and container count into a total sample count, and
            // Details builds a sequence for that count.
            var sampleCount = ActiveLayout.CountTotal(Details, ContainerCount);
            return Details.BuildSequence(sampleCount);
        }

        #endregion


        #region Abstract Methods

        /// <summary>
        /// Gives the value for a schema entry that has no loaded value.
        /// </summary>
        protected abstract string GetSampleName(ISampleInfo sample);

        #endregion


        #region Helpers

        private IEnumerable<string> orderedValues()
        {
            // A non-empty schema yields exactly one value per schema entry. Otherwise the raw
            // values are returned as they stand, or an empty array when none were loaded.
            if (Schema?.IsEmpty == false) return buildValuesInSchemaOrder();
            return DataCollection.Values ?? Array.Empty<string>();
        }

        private IEnumerable<string> buildValuesInSchemaOrder()
        {
            foreach (var sampleInfo in Schema)
            {
                // For a schema of 3 entries and 2 loaded values, the third entry gets its name
                // from GetSampleName. A loaded null value also falls back to the name.
                string value = DataCollection[sampleInfo] ?? GetSampleName(sampleInfo);
                yield return value;
            }
        }

        #endregion
    }
}
