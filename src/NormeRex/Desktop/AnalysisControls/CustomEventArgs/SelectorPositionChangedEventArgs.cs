/*
 * Defines routed event payloads for analysis charts. One reports a selector's new X position along
 * with its type and tag. The other turns a changed flag on a chart point into a FlagReference,
 * shifting the container, matrix and series indices it receives down by one.
 */
using System;

namespace NormeRex.Desktop.AnalysisControls.CustomEventArgs
{
   public class SelectorPositionChangedEventArgs : System.Windows.RoutedEventArgs
    {
        private double xCoordinate;
        private KineticSubsetSelectorType type;
        private string tag;

        public SelectorPositionChangedEventArgs(System.Windows.RoutedEvent routedEvent, double x, KineticSubsetSelectorType type, string tag)
            : base(routedEvent)
        {
            this.XCoordinate = x;
            this.Type = type;
            this.Tag = tag;
        }
        
        public double XCoordinate { get => xCoordinate;
            set => xCoordinate = value; }
        public KineticSubsetSelectorType Type { get => type; set => type = value; }
        public string Tag { get => tag; set => tag = value; }
    }


    public class ChartFlagChangedEventArgs : System.Windows.RoutedEventArgs
    {
        private readonly NormeRex.Data.Pmc.FlagReference flagReference;

        public ChartFlagChangedEventArgs(System.Windows.RoutedEvent routedEvent, string seriesName, bool isSeriesKinetic, int zPointIndex, string id, bool newFlagState, int uContainerIndex = -1, int uMatrixIndex = -1)
            : base(routedEvent)
        {

            // Kinetic series locate the point by the series index parsed from the name plus
            // zPointIndex. Other series locate it by id alone, which int.Parse turns into a point
            // id and which throws if it is not an integer.
            if (isSeriesKinetic)
            {
                int seriesIndex; string seriesLabel; int seriesSubIndex;

                var parsed = NormeRex.Data.ChartHelpers.ParseSeriesName(seriesName, out seriesIndex, out seriesLabel, out seriesSubIndex);

                // Example: container 3, matrix 1 and parsed series index 2 give FlagReference(2,
                // 0, 1, zPointIndex, state); a container or matrix left at the default -1 arrives
                // as -2.
                this.flagReference = new NormeRex.Data.Pmc.FlagReference(uContainerIndex - 1, uMatrixIndex - 1, seriesIndex - 1, zPointIndex, newFlagState);

            }
            else
            {
                int pointId = int.Parse(id);
                this.flagReference
                  = new NormeRex.Data.Pmc.FlagReference(uContainerIndex - 1, uMatrixIndex - 1,
                     pointId, newFlagState);
            }

        }

        public NormeRex.Data.Pmc.FlagReference FlagReference { get { return flagReference; } }
    }
}
