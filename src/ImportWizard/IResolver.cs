namespace ImportWizard
{
    /// <summary>
    /// Resolves the converter to use for an export request.
    /// </summary>
    internal interface IResolver
    {
        /// <summary>
        /// Gets the converter for the specified request.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        IConverter Resolve(ExportRequest request);
    }
}
