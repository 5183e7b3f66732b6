using System;
using System.Windows;

namespace NormeRex.UserLayout.Selector
{
	/// <summary>
	/// Custom RouteEventArgs that exposes an argument of SelectedIndex in its constructor.
	/// </summary>
	public class SelectedIndexChangedEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// Holds -1 until the constructor assigns it, and the constructor accepts -1 itself, so -1
		/// is the only value below zero that can be stored.
		/// </summary>
		readonly int selectedIndex = -1;

		/// <summary>
		/// Initializes a new instance of the VisualUserLayout.SelectedIndexChangedEventArgs class, 
		/// using the supplied arguments to initialize the associated properties.
		/// </summary>
		/// <param name="selectedIndex">Hold the index of the VisualUserLayout selected by the event.</param>
		/// <param name="routedEvent">Supplied as the value of the RoutedEvent property. (Inherited from System.Windows.RoutedEventArgs.)</param>
		/// <param name="eventSource">Supplied as the value of the Source property. (Inherited from System.Windows.RoutedEventArgs.)</param>
		/// <exception cref="ArgumentOutOfRangeException">The selectedIndex is less than -1.</exception>
		/// <exception cref="ArgumentNullException">The routedEvent argument cannot be null.</exception>
		public SelectedIndexChangedEventArgs(int selectedIndex, RoutedEvent routedEvent, object eventSource)
			: base(routedEvent, eventSource)
		{
			// -1 is allowed and below that is rejected; a caller can send -1 when the event
			// carries no selected item.
			if (selectedIndex < -1)
				throw new ArgumentOutOfRangeException("selectedIndex", selectedIndex, "Selected index must not be less than -1.");
			// The base constructor has already run with this value before this check, so a null
			// routed event is only reported here if the base accepts it.
			if (routedEvent == null)
				throw new ArgumentNullException("routedEvent", "Routed event cannot be null"); 
			this.selectedIndex = selectedIndex;
		}
        /// <summary>
        /// Gets the index of the VisualUserLayout selected by the event.
        /// </summary>
        /// <value>The index of the VisualUserLayout selected by the event.</value>
		public int SelectedIndex
		{
			get { return selectedIndex; }
		}

	}
}
