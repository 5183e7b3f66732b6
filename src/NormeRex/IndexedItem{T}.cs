namespace NormeRex
{
    using System;

    /// <summary>
    /// Indexed item
    /// </summary>
    public class IndexedItem<T>
    {
        private readonly int index;

        private readonly T item;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndexedItem{T}"/> class.
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="item">The item</param>
        public IndexedItem(int index, T item)
        {
            // The index is stored as given; no range is checked.
            this.index = index;
            this.item = item;
        }

        /// <summary>
        /// Gets the index
        /// </summary>
        public int Index => this.index;

        /// <summary>
        /// Gets the item
        /// </summary>
        public T Item => this.item;
    }
}
