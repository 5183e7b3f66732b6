using System;

namespace NormeRex.Desktop.Controls
{
	/// <summary>
	/// Event Args passing out the selected Item 
	/// </summary>
	public class SelectedItemEventArgs : EventArgs
	{
		/// <summary>
		/// Private reference to the selected object
		/// </summary>
		private readonly object _item;

		/// <summary>
		/// Constructor taking selected object
		/// </summary>
		/// <param name="item"></param>
		public SelectedItemEventArgs(object item)
		{
			// Stored as given, null included; the property only reads it back.
			_item = item;
		}

		/// <summary>
		/// The selected item
		/// </summary>
		public object Item { get { return _item; } }
	}
}
