namespace NormeRex
{
    /// <summary>
    /// A numbered entry of a selection list (a container and its display name): shown by its name, and equal to
    /// another entry with the same index and name, so an unchanged list is recognised as such.
    /// </summary>
    public class IndexedItem : IndexedItem<string>
    {
        public IndexedItem(int index, string name)
            : base(index, name)
        {
        }

        public string Name => Item;

        public override bool Equals(object obj)
        {
            return obj is IndexedItem other && other.Index == Index && other.Name == Name;
        }

        public override int GetHashCode()
        {
            return Index * 397 ^ (Name?.GetHashCode() ?? 0);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
