namespace NormeRex.PlugIns.Interfaces
{
	/// <summary>
	/// This interface represents DAQ configuration processor, like "DD. Daq Configuration.
	/// </summary>
	public interface IDaqConfigurationProcessor
	{
        /// <summary>
        /// Creates/Edits new DAQ configuration and returns it to the caller.
        /// </summary>
        /// <param name="ownerWindowHandle">Owner form handle for the dialogs.</param>
        /// <param name="hldShortName">Short name for HLD</param>
        /// <param name="settings">Settings binary array.</param>
        /// <param name="description">Configuration description.</param>
        /// <returns>True if new configuration has been created, False if the process was cancelled.</returns>
        bool CreateAndEditNewConfiguration(int ownerWindowHandle, string hldShortName, out byte[] settings, out string description);

		/// <summary>
		/// Edits existing DAQ configuration.
		/// </summary>
		/// <param name="ownerWindowHandle">Owner form handle for the dialogs.</param>
		/// <param name="hldShortName">Short name for HLD</param>
		/// <param name="settings">Settings binary array.</param>
		/// <param name="description">Configuration description.</param>
		/// <returns>True if configuration has been edited, False if the process was cancelled.</returns>
		/// <remarks>
		/// The process populates configuration dialog with values from <paramref name="settings"/> and <paramref name="description"/> passed in.
		/// The process returns updated values or same if no changes made.
		/// </remarks>
		bool EditConfiguration(int ownerWindowHandle, string hldShortName, ref byte[] settings, ref string description);
	}
}
