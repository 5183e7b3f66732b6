namespace App.PackageSignatures
{
    /// <summary>
    /// An item of a recently used files list.
    /// </summary>
    internal class RecentListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecentListItem"/> class.
        /// </summary>
        /// <param name="value">The value of the item.</param>
        /// <param name="displayName">The text displayed for the item.</param>
        /// <param name="tooltip">The tooltip of the item; the display name when not given.</param>
        public RecentListItem(string value, string displayName, string tooltip = null)
        {
            Value = value;
            DisplayName = displayName;
            // A null tooltip falls back to the display name; an empty string is kept as given.
            Tooltip = tooltip ?? displayName;
        }

        /// <summary>
        /// Gets the value of the item.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Gets the text displayed for the item.
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Gets the tooltip of the item.
        /// </summary>
        public string Tooltip { get; }
    }
}
