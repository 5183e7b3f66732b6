using System;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;

namespace NormeRex.Security.Files
{
	/// <summary>
	/// Contains the location on the file system where security configuration files are stored.
	/// </summary>
	public class ConfigurationLocation : IConfigurationLocation
	{
		private readonly IFolder managerFolder;

		/// <summary>
		/// The manager folder is resolved once here; later changes to the file system paths are not
		/// picked up by this instance.
		/// </summary>
		public ConfigurationLocation(IFileSystem fileSystem)
		{
			if (fileSystem == null)
				throw new ArgumentNullException(nameof(fileSystem));

			this.managerFolder = fileSystem.GetFolder(SecurityPaths.Manager);
		}

		public IFolder ManagerFolder { get { return this.managerFolder; } }
	}
}
