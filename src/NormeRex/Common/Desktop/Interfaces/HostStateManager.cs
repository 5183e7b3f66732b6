/*
 * Tracks whether the host is open. OnOpened sets IsOpen to true and OnClosed sets it to false, and
 * because the setter is private, only these two calls change it.
 */
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Common.Desktop.Interfaces
{
    public class HostStateManager : IHostState, IHostStateManager
    {
        bool _isOpen = false;
        public bool IsOpen
        {
            get { return _isOpen; }
            private set
            {
                _isOpen = value;
            }
        }

        public void OnOpened()
        {
            IsOpen = true;
        }

        public void OnClosed()
        {
            IsOpen = false;
        }


    }
}
