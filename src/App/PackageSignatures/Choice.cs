namespace App.PackageSignatures
{
    /// <summary>
    /// What the application does after an error or a close request: First logs the user out and keeps the
    /// process running, Second shuts the application down, Third carries on (at start-up it is taken as First).
    /// </summary>
    internal enum Choice
    {
        First,
        Second,
        Third
    }
}
