/*
 * Carries the old and new data root paths, both set once in the constructor; it does not derive
 * from EventArgs.
 */
namespace NormeRex.Common.Desktop.Configuration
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
