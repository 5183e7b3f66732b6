/*
 * Applies a single flag reference by getting the matching toggle from the editor and setting its
 * state.
 */
namespace ImportWizard
{
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;

	/// <summary>
	/// Applies flags to AssayRunDetails
	/// </summary>
	internal class AssayFlagsService
	{
		public AssayFlagsService(AssayRunDetails runDetails)
		{
			if (runDetails == null)
				throw new System.ArgumentNullException("runDetails");
			AssayFlagsModifierFactory = new AssayFlagsEditor(runDetails);
		}

		private AssayFlagsEditor AssayFlagsModifierFactory
		{
			get;
		}

		public void ApplyFlag(FlagReference flagReference)
		{
			if (flagReference is null)
				throw new System.ArgumentNullException("flagReference");
			
			// GetModifier creates an entry when none matches, so clearing a flag can still add an
			// entry.
			AssayFlagsModifierFactory.GetModifier(flagReference)
				.SetState(flagReference.FlagState);
		}
	}
}
