using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;

namespace NormeRex.PlugIns.Expressions
{
    /// <summary>
    /// Defines functionality to manage the context of a protocol.
    /// </summary>
    public interface IProtocolContext
    {
        /// <summary>
        /// Gets the data of the container.
        /// </summary>
        Containers<double> NumericData { get; }

        /// <summary>
        /// Gets the field data of the protocol.
        /// </summary>
        FieldContainers FieldData { get; }

        /// <summary>
        /// Gets the layout applicable to the data.
        /// </summary>
        Data.Layout.LayoutDetails.Layout Layout { get; }

        /// <summary>
        /// Gets the measurement types of the container.
        /// </summary>
        SupportedMeasurements Measurements { get; }

        /// <summary>Used to pretend the expression has a data dependency.</summary>
        double DummyValue { get; set; }
    }
}
