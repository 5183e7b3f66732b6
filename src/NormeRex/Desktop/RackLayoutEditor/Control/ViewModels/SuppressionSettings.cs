/*
 * Holds one suppression flag that starts as false and raises no change notifications.
 */
namespace NormeRex.Desktop.RackLayoutEditor.Control.ViewModels
{
    class SuppressUserLayoutViewModel
    {
        bool _suppress;

        public SuppressUserLayoutViewModel()
        {
            Suppress = false;
        }

        public bool Suppress
        {
            get => _suppress;
            set => _suppress = value;
        }
    }
}
