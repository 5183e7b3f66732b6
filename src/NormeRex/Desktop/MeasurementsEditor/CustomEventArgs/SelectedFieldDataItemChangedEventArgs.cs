/*
 * Carries a container, matrix and position index on a WPF routed event, so handlers can locate the
 * newly selected field data item. The indexes are set once at construction and are read-only.
 */
namespace NormeRex.Desktop.MeasurementsEditor.CustomEventArgs
{
    public class SelectedFieldDataItemChangedEventArgs : System.Windows.RoutedEventArgs
    {
        #region Public Constructors 

        /// <summary>
        /// The routed event goes to the base class, so the raising code chooses which event carries
        /// these indexes.
        /// </summary>
        public SelectedFieldDataItemChangedEventArgs(System.Windows.RoutedEvent routedEvent, int containerIndex, int matrixIndex, int positionIndex)
            : base(routedEvent)
        {
            ContainerIndex = containerIndex;
            MatrixIndex = matrixIndex;
            PositionIndex = positionIndex;
        }

        #endregion

        #region Public Properties 

        public int ContainerIndex { get; }

        public int MatrixIndex { get; }

        public int PositionIndex { get; }

        #endregion
    }
}
