namespace ImportWizard
{
    using System;

    /// <summary>
    /// Holder of the exception the wizard's and launch's debug logs carry; never assigned, so it stays null.
    /// </summary>
    internal sealed class LastExceptionHolder
    {
        internal static Exception LastException;
    }
}
