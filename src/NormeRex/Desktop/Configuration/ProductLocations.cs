using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Configuration
{
	/// <summary>
	/// Represents access to AssayData configuration.
	/// </summary>
	[SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
    public abstract class ProductLocations : MarshalByRefObject, IProductLocations
    {
		/// <summary>
		/// The app-data folders are built as company\product under the system folders, so changing
		/// this moves every existing user's data.
		/// </summary>
		const string companyName = "NormeRex";

		readonly IPrimitiveStorage storage;
        readonly string localAppData;
        readonly string commonAppData;

		/// <summary>
		/// Gets primary installation path.
		/// </summary>
		public abstract string InstallationFolder { get; }

		/// <summary>
		/// Initializes a new instance of the ProductLocations class.
		/// </summary>
		/// <param name="storage">AssayData configuration storage.</param>
		/// <param name="productName">NormeRex product name.</param>
		protected ProductLocations(IPrimitiveStorage storage, string productName)
        {
	        // This check runs before the folder paths are built, so a null storage fails fast.
	        if (storage == null) throw new ArgumentNullException(nameof(storage));

            this.storage = storage;

	        // These paths are computed once here and are not created on disk. For example,
	        // "%LOCALAPPDATA%\NormeRex\Folder Poll" for FPLocations.
	        localAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, productName);
	        commonAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), companyName, productName);
		}

		/// <summary>
		/// Gets the storage.
		/// </summary>
		protected IPrimitiveStorage Storage => storage;

		/// <summary>
		/// Gets the user-specific folder that is used for storing all the application-related files.
		/// </summary>
		public string LocalAppData => localAppData;

		/// <summary>
		/// Gets the machine-specific folder that is used for storing all the application-related files.
		/// </summary>
		public string CommonAppData => commonAppData;
	}
}
