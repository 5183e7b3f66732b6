namespace NormeRex.Desktop.QuickProtocolEditor.ViewModels
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Holder of the exception the view model's debug logs carry; never assigned, so it stays null.
    /// </summary>
    internal sealed class ExceptionHolder
    {
        internal static Exception Error;
    }

    /// <summary>
    /// Shared slot for the culture concentrations are read and written in; it is null until
    /// something assigns it (the CSV formatter then uses its default culture).
    /// </summary>
    internal sealed class CultureInfoHolder
    {
        internal static CultureInfo Culture;
    }
}
