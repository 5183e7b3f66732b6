/*
 * Carries the data, layout and measurements that expression functions read through the protocol
 * context; every reference starts null and is filled through setters, so callers must assign them
 * before use.
 */
using System;

using NormeRex.Data;
using NormeRex.Data.Pmc;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns.Expressions;

namespace App.Expressions
{
    internal class ProtocolContext : IProtocolContext
    {
        #region Public Properties
        public Containers<Double>    NumericData  { get; set; } = null;
        public FieldContainers       FieldData    { get; set; } = null;
        public Layout                Layout       { get; set; } = null;
        public SupportedMeasurements Measurements { get; set; } = null;
        /// <summary>
        /// Defaults to 1.0 rather than zero when never set.
        /// </summary>
        public Double                DummyValue   { get; set; } = 1.0;
        #endregion
    }
}
