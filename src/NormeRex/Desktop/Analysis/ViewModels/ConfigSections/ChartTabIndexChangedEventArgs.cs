namespace NormeRex.Desktop.Analysis.ViewModels.ConfigSections
{
    using System;

    /// <summary>
    /// Encapsulates the arguments of an event that has changed the chart tab index, <see cref="Transform"/>.
    /// </summary>
    public class ChartTabIndexChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartTabIndexChangedEventArgs"/> class.
        /// </summary>
        /// <param name="transform">Denotes the transform tab.</param>
        public ChartTabIndexChangedEventArgs(int transform) =>  this.Transform = transform;

        /// <summary>
        /// Gets the transform tab.
        /// </summary>
        public int Transform { get; private set; }
    }
}
