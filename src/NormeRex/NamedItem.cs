namespace NormeRex
{
    /// <summary>
    /// Named item
    /// </summary>
    public class NamedItem<T>
    {
        private readonly string name;

        private readonly T item;

        /// <summary>
        /// Initializes a new instance of the <see cref="NamedItem{T}"/> class.
        /// </summary>
        /// <param name="name">The name</param>
        /// <param name="item">The item</param>
        public NamedItem(string name, T item)
        {
            // The name may be null; it is not checked.
            this.name = name;
            this.item = item;
        }

        /// <summary>
        /// Gets the name
        /// </summary>
        public string Name => this.name;

        /// <summary>
        /// Gets the item
        /// </summary>
        public T Item => this.item;
    }
}
