namespace App.Interop
{
    using System.Windows;

    using static NormeRex.Data.Layout.LayoutDetails;

    /// <summary>
    /// Represents the event arguments for an action at a position.
    /// </summary>
    internal class CanvasMouseActionEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Readonly, so handlers along the route see the values given at construction and cannot
        /// change them.
        /// </summary>
        private readonly int position;
        private readonly SampleInfo sampleInfo;
        private readonly StepKind location;

        /// <summary>
        /// Initializes a new instance of the CanvasMouseActionEventArgs class.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="sampleInfo">The information about the sample.</param>
        /// <param name="location">The location kind.</param>
        public CanvasMouseActionEventArgs(int position, SampleInfo sampleInfo, StepKind location)
        {
            // No RoutedEvent is passed to the base, so the raiser must set RoutedEvent before
            // RaiseEvent, which otherwise throws.
            this.position = position;
            this.sampleInfo = sampleInfo;
            this.location = location;
        }

        /// <summary>
        /// Gets the position.
        /// </summary>
        public int Position
        { 
            get { return this.position; }
        }

        /// <summary>
        /// Gets the sample information.
        /// </summary>
        public SampleInfo SampleInfo
        {
            get { return this.sampleInfo; }
        }
        
        /// <summary>
        /// Gets the location kind.
        /// </summary>
        public StepKind Location
        {
            get { return this.location; }
        }
    }

    /// <summary>
    /// Adds the position a move started from; the inherited Position holds the current one.
    /// </summary>
    internal class CanvasMouseMoveEventArgs : CanvasMouseActionEventArgs
    {
        private readonly int oldPosition;

        public CanvasMouseMoveEventArgs(int position, SampleInfo sampleInfo, StepKind location, int oldPosition)
            : base(position, sampleInfo, location)
        {
            this.oldPosition = oldPosition;
        }

        public int OldPosition
        {
            get { return this.oldPosition; }
        }
    }
}
