namespace SecurityManagementLibrary
{
    /// <summary>
    /// A warning the security manager raises for the client system to show.
    /// </summary>
    public class SecurityWarning
    {
        public SecurityWarning(string message, string caption)
        {
            Message = message;
            Caption = caption;
        }

        public string Message { get; private set; }

        public string Caption { get; private set; }
    }
}
