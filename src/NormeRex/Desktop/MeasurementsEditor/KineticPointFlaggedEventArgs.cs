/*
 * Carries the payload of a WPF routed event that reports a flag change on one kinetic point, which
 * is located by container, matrix, position series name and point index. The delegate gives
 * handlers the signature for receiving it.
 */
using System.Windows;

namespace NormeRex.Desktop.MeasurementsEditor {
    public delegate void KineticPointFlaggedRoutedEventHandler(object sender, KineticPointFlaggedEventArgs e);

    public class KineticPointFlaggedEventArgs : RoutedEventArgs {

        #region member variables

        private int _containerIndex;
        private int _matrixIndex;
        private string _positionSeriesName;
        private int _pointIndex;
        private bool _flagState;

        #endregion


        #region constructor

        /// <summary>
        /// Passing routedEvent to the base sets which event these args belong to. All values are
        /// stored as given, without range or null checks.
        /// </summary>
        public KineticPointFlaggedEventArgs(RoutedEvent routedEvent, int containerIndex, int matrixIndex, string positionSeriesName, int pointIndex, bool flagState)
            : base(routedEvent) {

            this.ContainerIndex = containerIndex;
            this.MatrixIndex = matrixIndex;
            this.PositionSeriesName = positionSeriesName;
            this.PointIndex = pointIndex;
            this.FlagState = flagState;

        }

        #endregion


        #region properties

        public int ContainerIndex {
            get { return _containerIndex; }
            set { _containerIndex = value; }
        }

        public int MatrixIndex {
            get { return _matrixIndex; }
            set { _matrixIndex = value; }
        }

        public string PositionSeriesName {
            get { return _positionSeriesName; }
            // The private setter lets only the constructor set the series name, while handlers can
            // overwrite the other properties as the event routes.
            private set { _positionSeriesName = value; }
        }

        public int PointIndex {
            get { return _pointIndex; }
            set { _pointIndex = value; }
        }

        /// <summary>
        /// The flag value the point was set to.
        /// </summary>
        public bool FlagState {
            get { return _flagState; }
            set { _flagState = value; }
        }

        #endregion

    }
}
