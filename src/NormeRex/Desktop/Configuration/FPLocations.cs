using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Configuration
{
	/// <summary>
	/// Represents access to Folder Poll installation locations.
	/// </summary>
	public class FPLocations : ProductLocations, IFolderPollLocations
	{
		/// <summary>
		/// This name builds the per-user and machine app-data subfolders in the base class.
		/// </summary>
		private const string productName = "Folder Poll";

		/// <summary>
		/// Initializes a new instance of the FPLocations class.
		/// </summary>
		/// <param name="storage">Machine configuration storage.</param>
		public FPLocations(IPrimitiveStorage storage) : base(storage, productName)
		{
		}

		/// <summary>
		/// Gets the primary installation folder.
		/// </summary>
		public override string InstallationFolder => Storage.Machine.FolderPoll.GetString("InstallLocation", "");
	}
}
