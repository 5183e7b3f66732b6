namespace NormeRex.PlugIns.Security
{
	/// <summary>
	/// Configuration record for an application.
	/// </summary>
	/// <remarks>
	/// <para>
	/// When the security system initializes itself, it builds a security context for the 
	/// application using this record.
	/// You can create many instances of this record for an application. These may differ in 
	/// any of: <see cref="Name"/>, <see cref="IsController"/>, 
	/// <see cref="IsAnonymousAllowed"/>.
	/// </para>
	/// </remarks>
	public class ApplicationConfiguration
	{
		readonly string name_;
		/// <summary>
		/// Not readonly only because the private setters used by the object initializers in
		/// Controller and CreateManagement assign it.
		/// </summary>
		bool isController_;
		bool isManagement_;
		readonly bool isAnonymousAllowed_;

		/// <summary>
		/// Initialize a new <see cref="ApplicationConfiguration"/>.
		/// </summary>
		public ApplicationConfiguration() { }

		/// <summary>
		/// Initialize a new, named <see cref="ApplicationConfiguration"/>.
		/// </summary>
		/// <param name="name">The name of the application.</param>
		/// <param name="isAnonymousAllowed">Is anonymous mode allowed?</param>
		public ApplicationConfiguration(string name, bool isAnonymousAllowed = false)
		{
			name_ = name;
			isAnonymousAllowed_ = isAnonymousAllowed;
		}

		/// <summary>
		/// Returns a new instance on every access, with a null name and anonymous mode off, so
		/// callers never share or mutate one object.
		/// </summary>
		public static ApplicationConfiguration Controller =>
			new ApplicationConfiguration()
			{
				IsController = true,
			};

		/// <summary>
		/// Management configurations always disallow anonymous mode; the name is stored as given,
		/// including null.
		/// </summary>
		public static ApplicationConfiguration CreateManagement(string name) =>
			new ApplicationConfiguration(
					name: name,
					isAnonymousAllowed: false)
			{
				IsManagement = true,
			};

		public string Name => name_;
		public bool IsController
		{
			get => isController_;
			private set => isController_ = value;
		}

		public bool IsManagement
		{
			get => isManagement_;
			private set => isManagement_ = value;
		}

		public bool IsAnonymousAllowed => isAnonymousAllowed_;
	}
}
