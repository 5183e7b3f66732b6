/*
 * Carries plate data containers, two mode flags and metadata to handlers of a container change;
 * every value is set once in the constructor, as the setters are private.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NormeRex.ImportMethods;
using Syncfusion.Windows.Shared;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.Desktop.Analysis.Core
{
    public class PlateDataContainerChangedEventArgs : EventArgs
    {
        public PlateDataContainerChangedEventArgs(Containers<double> containers, bool multipleContainerMode, System.Collections.Generic.IEnumerable<MetaData> meta, bool avoidLongRunningMarkers)
        {
            Containers = containers;
            MultipleContainerMode = multipleContainerMode;
            AvoidLongRunningMarkers = avoidLongRunningMarkers;
            // Null metadata becomes an empty array, so Meta is never null; otherwise the sequence
            // is enumerated once into a fresh array.
            Meta = meta == null ? new MetaData[0] : meta.ToArray();
        }

        public Containers<double> Containers { get; private set; }
        public MetaData[] Meta { get; private set; }
        public bool MultipleContainerMode { get; private set; }
        public bool AvoidLongRunningMarkers { get; private set; }
    }
}
