namespace ImportWizard
{
    /// <summary>
    /// Ordered stages.
    /// </summary>
    internal enum Stage
    {
        /// <summary>
        /// Values rise with stage order, so stages compare numerically.
        /// </summary>
        First = 0,
        Second = 1,
        Third = 2,
    }
}
