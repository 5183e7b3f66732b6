namespace NormeRex.Data.Helpers
{
	/// <summary>
	/// Specifies how a sample type setting is applied.
	/// </summary>
	public enum SampleTypeRule
	{
		/// <summary>
		/// General, independent samples (GSA option in the IF) or not yet supported configuration
		/// </summary>
		General = 0,

		/// <summary>
		/// Sample identifiers (ISAM option in the IF)
		/// </summary>
		SampleIds = 1,
	}
}
