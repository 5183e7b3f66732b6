/*
 * External context exposing read-only protocol data: the layout, double-valued containers,
 * supported measurements, plate IDs, selectable integer container IDs, a matrix transform analysis
 * and a matrix collection.
 */
using System.Collections.Generic;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.PropertyGrid
{
    public interface IProtocolContext : IExternalContext
    {
        Data.Layout.LayoutDetails.Layout Layout { get; }
        Containers<double> Containers { get; }
        SupportedMeasurements Measurements { get; }
        IReadOnlyList<string> PlateIDs { get; }
        IReadOnlyList<ISelectableValue<int>> ContainerIds { get; }
        MatrixTransformAnalysis Mta { get; }
        IMatrixCollection MatrixCollection { get; }
    }
}
