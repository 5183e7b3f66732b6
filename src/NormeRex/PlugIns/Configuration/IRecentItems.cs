/*
 * Describes recent-item lists kept per ItemType, with get, add, delete and clear operations, a
 * read-only flag and a change event that takes no arguments.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IRecentItems
    {
        bool IsReadOnly { get; set; }

        event RecentItemsChangedDelegate RecentItemsChanged;
        string[] Get( ItemType type );
        void Add( string value, ItemType type );
        void Delete( string value, ItemType type );
        void Clear( ItemType type );
    }

    public delegate void RecentItemsChangedDelegate();

    public enum ItemType
    {
        Protocol,
        Results,
        Assembly
    }
}
