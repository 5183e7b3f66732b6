namespace NormeRex.Desktop.Configuration
{
	/// <summary>
	/// Defines application configuration properties.
	/// </summary>
	public class NormeRexConfiguration
    {
		/// <summary>
		/// An explicit parameterless constructor, so the type can be created without arguments, for
		/// example by a serializer.
		/// </summary>
		public NormeRexConfiguration()
        {
        }
		/// <summary>
		/// Gets or sets the class name of the Admin data provider class.
		/// </summary>
		public string AdminDataProviderClass { get; set; }

		/// <summary>
		/// Gets or sets the assembly where the admin data provider class is defined.
		/// </summary>
		public string AdminDataProviderAssembly { get; set; }

		///<summary>
		/// Gets or sets the duration of the splashscreen in milliseconds
		///</summary>
		public int SplashScreenDuration { get; set; }

	}
}
