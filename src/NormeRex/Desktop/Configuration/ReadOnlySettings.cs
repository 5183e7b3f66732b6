using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Configuration
{
	/// <summary>
	/// Read-only security settings.
	/// </summary>
	public class ReadOnlySettings : RegistrySettingsBase, IReadOnlySettings
	{
		private const string name_IsIntenetDisabled = "DisableInternetAccess";
		private const string name_NormeRexServiceRoot = "NormeRexServiceRoot";

		/// <summary>
		/// Initializes a new instance of the ReadOnlySettings class.
		/// </summary>
		/// <param name="storage">Underlying storage.</param>
		public ReadOnlySettings(IPrimitiveStorage storage) : base(storage)
		{
		}

		/// <summary>
		/// Gets a value specifying whether internet access is disabled.
		/// </summary>
		public bool DisableInternetAccess => Machine.GetBool(name_IsIntenetDisabled, false);

		/// <summary>
		/// Gets a value specifying NormeRex web service url
		/// </summary>
		public string NormeRexServiceRoot => Machine.GetString(name_NormeRexServiceRoot, "https://www.normerex.com");
	}
}
