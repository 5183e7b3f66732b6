/*
 * Carries a change of data root path as its previous and new values, both fixed at construction.
 */
namespace NormeRex.Desktop.Configuration
{
    public class DataRootPathChangedEventArgs
    {
        public DataRootPathChangedEventArgs(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
        public string OldValue { get; private set; }
        public string NewValue { get; private set; }
    }
}
