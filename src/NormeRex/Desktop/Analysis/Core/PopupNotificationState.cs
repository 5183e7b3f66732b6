namespace NormeRex.Desktop.Analysis.Core
{
    /// <summary>
    /// Holds whether popup notifications are displayed.
    /// </summary>
    public class PopupNotificationState
    {
        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
    }
}
