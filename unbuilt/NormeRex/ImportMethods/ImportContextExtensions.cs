namespace NormeRex.ImportMethods
{
	/// <summary>
	/// Extension methods for import methods context.
	/// </summary>
	public static class ImportContextExtensions
	{
		/// <summary>
		/// Creates a new import context with the specified import method configuration.
		/// </summary>
		/// <param name="context">Base import context.</param>
		/// <param name="config">Import method configuration.</param>
		/// <returns></returns>
		public static ImportContext WithConfig(this ImportContext context, string config)
		{
			// Builds a new context instead of altering the original, and the impersonation service
			// is not carried over. Callers that need it must set it again on the returned context.
			return new ImportContext(context.DataType, context.Measurements, context.Layout, config);
		}
	}
}
