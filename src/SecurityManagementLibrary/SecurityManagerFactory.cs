using System;
using System.Configuration;
using System.IO;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces.Security;

namespace SecurityManagementLibrary
{
	/// <summary>
	/// <para>Allows clients to create an object that can manage secure access to the DAL.</para>
	/// <para>The <seealso cref="SecurityManager"/> class represents such an object.</para>
	/// </summary>
	public static class SecurityManagerFactory
	{
		#region public 'Create' methods

		/// <summary>
		/// Creates a <seealso cref="SecurityManager"/> instance based on the application configuration settings
		/// that reside in the application executable (i.e. the user-specified executable .exe.config configuration file).
		/// <para/> Throws if:
		/// <para/> - configuration error;
		/// <para/> - creation of associated objects fails;
		/// <para/> - specified assembly or class is not compatible with the required interfaces;
		/// <para/> - the Log Folder does not exist;
		/// <para/> - unhandled exception occurs.
		/// </summary>
		public static SecurityManager Create()
		{
			// A null folder makes the configuration's ConfigFileFolder setting the root folder for
			// dependencies.
			return Create(null);
		}

		/// <summary>
		/// Creates a <seealso cref="SecurityManager"/> instance based on the application configuration settings
		/// that reside in the specified folder.
		/// <para/> Throws an exception if:
		/// <para/> - configuration error;
		/// <para/> - creation of associated objects fails;
		/// <para/> - specified assembly or class is not compatible with the required interfaces;
		/// <para/> - the Log Folder does not exist;
		/// <para/> - unhandled exception occurs.
		/// </summary>
		/// <param name="configFileFolder">Folder where applications configuration flle (.exe.config) is located (optional).</param>
		/// <remarks>Does nothing more than simply opening the specified configuration file 
		/// (via the "ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)" method).
		/// </remarks>
		public static SecurityManager Create(string configFileFolder)
		{
			// This opens the running executable's own configuration. configFileFolder does not
			// locate that file; it only becomes the root folder for dependencies and overrides the
			// ConfigFileFolder setting.
			return Create(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), configFileFolder);
		}

		/// <summary>
		/// Creates a <seealso cref="SecurityManager"/> instance based on the application configuration settings
		/// that reside in the specified configuration file which is in the specified folder.
		/// <para/> Throws an exception if:
		/// <para/> - configuration error;
		/// <para/> - creation of associated objects fails;
		/// <para/> - specified assembly or class is not compatible with the required interfaces;
		/// <para/> - the Log Folder does not exist;
		/// <para/> - unhandled exception occurs.
		/// </summary>
		/// <param name="configFileName">The name of configuration file. Can be provided with the full path;
		/// if shortened then the <paramref name="configFileFolder"/> should be provided.</param>
		/// <param name="configFileFolder">Folder where <paramref name="configFileName"/> is located (optional).</param>
		/// <remarks>Does nothing more than simply opening the specified configuration file
		/// (via the "ConfigurationManager.OpenMappedExeConfiguration(ConfigurationUserLevel.None)" method).
		/// </remarks>
		public static SecurityManager Create(string configFileName, string configFileFolder)
		{
			string fullConfigFilePath;
			// With no folder, configFileName is resolved against the current directory. When a
			// folder is given and configFileName is already rooted, Path.Combine returns
			// configFileName unchanged.
			if (string.IsNullOrEmpty(configFileFolder))
			{
				fullConfigFilePath = Path.GetFullPath(configFileName);
			}
			else
				fullConfigFilePath = Path.Combine(configFileFolder, configFileName);

			var fileMap = new ExeConfigurationFileMap {ExeConfigFilename = fullConfigFilePath};
			var configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);

			// configFileFolder is passed on unchanged and takes precedence over the
			// ConfigFileFolder setting. An empty string is not null, so it bypasses that setting
			// and later resolves to the current directory.
			return Create(configuration, configFileFolder);
		}

		#endregion public 'Create' methods

		#region private methods

		/// <summary>
		/// A missing key throws here and is converted by the catch in Create into
		/// SecurityManagerException. A key that is present with an empty value is returned as an
		/// empty string.
		/// </summary>
		private static string GetSettingValue(this AppSettingsSection appSettings, string name)
		{
			var setting = appSettings.Settings[name];
			if (setting == null)
				throw new NullReferenceException(string.Format("No value specified for {0}", name));

			return setting.Value;
		}

		/// <summary>
		/// Creates an instance of <seealso cref="SecurityManager"/> class with all required dependencies
		/// using the provided parameters.
		/// <para>Null value is not acceptable for: <paramref name="configuration"/> parameter.</para>
		/// </summary>
		/// <exception cref="ArgumentNullException"><paramref name="configuration"/> is null.</exception>
		/// <exception cref="SecurityManagerException">
		/// Thrown if invalid settings string present in the <paramref name="configuration"/> settings or
		/// a nested exception by individual modules (i.e. objects provided by factories)
		/// if they throw any exception during the initialisation stage.
		/// </exception>
		private static SecurityManager Create(Configuration configuration, string configFileFolder)
		{
			// This check sits outside the try block so it surfaces as ArgumentNullException and is
			// not wrapped into SecurityManagerException.
			if(configuration==null)throw new ArgumentNullException("configuration");

			ModuleAddress authenticationAddress;
			string authenticationConfig;
			string autoUserName = null;
			string autoUserPassword = null;
			ISecurityOptionsManagement securityOptionsManagement;
			ModuleAddress authorisationAddress;
			string authorisationGroupsConfig;
			string authorisationDefinitionsConfig;
			ModuleAddress? loginLogAddress;
			string loginLogFilePath;
			LogFileInitFrequency loginLogInitFrequency;
			ModuleAddress? auditTrailAddress;
			string auditTrailFilePath;
			LogFileInitFrequency auditTrailInitFrequency;
			string configFolder;

			try
			{
				
				// This only stores the Configuration. Password and session options are read later
				// through GetOptions, so errors in those values do not stop creation.
				securityOptionsManagement = new SecurityOptionsManagement(configuration);
				var appSettings = configuration.AppSettings;

				#region Authentication settings

				authenticationAddress =
					new ModuleAddress(appSettings.GetSettingValue("AuthenticationAssembly"),
					                  appSettings.GetSettingValue("AuthenticationClass"));
				authenticationConfig = appSettings.GetSettingValue("AuthenticationConfig");
				// The auto-login keys are optional. When absent, the values stay null and no
				// automatic login credentials are supplied.
				if(appSettings.Settings["AutoLoginUserName"]!=null)
					autoUserName = appSettings.Settings["AutoLoginUserName"].Value;
				if(appSettings.Settings["AutoLoginPassword"]!=null)
					autoUserPassword = appSettings.Settings["AutoLoginPassword"].Value;
				#endregion Authentication settings

				#region Authorisation settings

				authorisationAddress =
					new ModuleAddress(appSettings.GetSettingValue("AuthorisationAssembly"),
					                  appSettings.GetSettingValue("AuthorisationClass"));
				authorisationGroupsConfig = appSettings.GetSettingValue("AuthorisationGroupsConfig");
				authorisationDefinitionsConfig = appSettings.GetSettingValue("AuthorisationDefinitionsConfig");
				#endregion Authorisation settings

				#region LogIn Log settings

				// The public overload treats the login log and audit trail as optional, but this
				// path always creates both addresses. A missing assembly, class, file path or
				// frequency key therefore fails the whole creation.
				loginLogAddress = new ModuleAddress(appSettings.GetSettingValue("LogInLogAssembly"),
				                                          appSettings.GetSettingValue("LogInLogClass"));

				loginLogFilePath = appSettings.GetSettingValue("LogInLogXmlFilePath");
				// Enum.Parse is case-sensitive for names and also accepts numeric strings. An
				// unknown name throws, and that exception is wrapped below as an invalid settings
				// file.
				loginLogInitFrequency =
					(LogFileInitFrequency) Enum.Parse(typeof (LogFileInitFrequency), appSettings.GetSettingValue("LoginLogFileInitFrequency"));
				#endregion LogIn Log settings

				#region Audit Trail settings

				auditTrailAddress = new ModuleAddress(appSettings.GetSettingValue("AuditTrailAssembly"),
				                                     appSettings.GetSettingValue("AuditTrailClass"));

				auditTrailFilePath = appSettings.GetSettingValue("AuditTrailXmlFilePath");
				auditTrailInitFrequency =
					(LogFileInitFrequency) Enum.Parse(typeof (LogFileInitFrequency), appSettings.GetSettingValue("AuditTrailFileInitFrequency"));
				#endregion Audit Trail settings

				// Only null falls back to the ConfigFileFolder setting. A non-null value, even an
				// empty one, is used as given.
				configFolder = configFileFolder ?? appSettings.GetSettingValue("ConfigFileFolder");
			}
			catch (Exception ex)
			{
				// Every failure while reading settings ends up as this one exception type,
				// including missing keys, unparsable frequencies and errors opening the options
				// manager.
				throw new SecurityManagerException(string.Format("Invalid settings file ({0})", ex.Message));
			}

		        // This call is outside the try block. Plug-in loading and initialisation errors
		        // propagate as thrown by the plug-ins, not as "Invalid settings file".
		        return Create(configFolder, authenticationAddress, authenticationConfig, autoUserName, autoUserPassword,
								securityOptionsManagement, authorisationAddress, authorisationGroupsConfig, authorisationDefinitionsConfig,
		                  loginLogAddress, loginLogFilePath, loginLogInitFrequency,
		                  auditTrailAddress, auditTrailFilePath, auditTrailInitFrequency);
		}

		/// <summary>
		/// Creates an instance of <seealso cref="SecurityManager"/> class with all required dependencies
		/// using the provided parameters.
		/// <para>Null or empty string are not acceptable for: <paramref name="authenticationAddress"/>,
		/// <paramref name="authenticationConfig"/>, <paramref name="authorisationAddress"/>. and
		/// <paramref name="authorisationGroupsConfig"/>.</para>
		/// <para>Null value is not acceptable for: <paramref name="securityOptionsManagement"/> parameter.</para>
		/// <para>Provide null or missing value for optional parameters in this way:
		/// <paramref name="loginLogAddress"/> (but setting both it and <paramref name="loginLogFilePath"/> to null
		/// as well as setting both <paramref name="auditTrailAddress"/> and <paramref name="auditTrailFilePath"/>
		/// creates logging-optional application).
		/// </para>
		/// </summary>
		/// <param name="configFolder">A path to be used as the implicit root folder for loading all dependencies/
		/// <para>Optional. Default value is a <seealso cref="Directory.GetCurrentDirectory"/>.</para>
		/// </param>
		/// <param name="authenticationAddress">Address of an assembly and class that implements
		/// <seealso cref="IAuthentication"/> interface to be used for authentication.
		/// <para>Mandatory.</para>
		/// </param>
		/// <param name="authenticationConfig">A full or relative (to <paramref name="configFolder"/>)
		/// path to a configuration file to be used by authentication module represented
		/// by the <paramref name="authenticationAddress"/>.
		/// <para>Mandatory.</para>
		/// </param>
		/// <param name="autoUserName">A name of the user which should be logged-in automatically
		/// or null to force the usual user-filled login window.
		/// <para>Optional.</para></param>
		/// <param name="autoPassword">A password of the user which should be logged-in automatically
		/// or null to force the usual user-filled login window.
		/// <para>Optional.</para></param>
		/// <param name="securityOptionsManagement">An object of a class that implements
		/// <seealso cref="ISecurityOptionsManagement"/> interface to provide
		/// security (password) options management.
		/// <para>Mandatory.</para>
		/// </param>
		/// <param name="authorisationAddress">Address of an assembly and class that implements
		/// <seealso cref="IAuthorisation"/> interface to be used for authorisation.
		/// <para>Mandatory.</para>
		/// </param>
		/// <param name="authorisationGroupsConfig">A full or relative (to <paramref name="configFolder"/>)
		/// path to a configuration file to be used by authorisation module represented
		/// by the <paramref name="authorisationAddress"/>.
		/// <para>Mandatory.</para>
		/// </param>
		/// <param name="authorisationDefinitionsConfig">A full or relative (to <paramref name="configFolder"/>)
		/// path to a configuration file to be used by authorisation module represented
		/// by the <paramref name="authorisationAddress"/>.
		/// <para>Mandatory.</para>
		/// </param>
		/// <param name="loginLogAddress">Address of an assembly and class that implements
		/// <seealso cref="ILogInLog"/> interface to be used for login log.
		/// <para>Optional.</para>
		/// </param>
		/// <param name="loginLogFilePath">A full or relative (to <paramref name="configFolder"/>)
		/// path to a file to be used by log module represented
		/// by the <paramref name="loginLogAddress"/>.
		/// <para>Optional. If specified, value of the <paramref name="loginLogAddress"/> should be specified as well.</para>
		/// </param>
		/// <param name="loginLogFileInitFrequency">Defines new destination file initiation frequency.</param>
		/// <param name="auditTrailAddress">Address of an assembly and class that implements
		/// <seealso cref="IAuditTrail"/> interface to be used for Audit Trail.
		/// <para>Optional.</para>
		/// </param>
		/// <param name="auditTrailFilePath">A full or relative (to <paramref name="configFolder"/>)
		/// path to a file to be used by log module represented
		/// by the <paramref name="auditTrailAddress"/>.
		/// <para>Optional. If specified, value of the <paramref name="auditTrailAddress"/> should be specified as well.</para>
		/// </param>
		/// <param name="auditTrailFileInitFrequency">Defines new destination file initiation frequency.</param>
		/// <param name="appConfig">Not used.</param>
		/// <exception cref="ArgumentNullException">
		/// Thrown if <paramref name="securityOptionsManagement"/> is null.
		/// </exception>
		/// <exception cref="ArgumentException">If invalid value is provided for
		/// <paramref name="authenticationAddress"/>, <paramref name="authenticationConfig"/>,
		/// <paramref name="authorisationAddress"/> or <paramref name="authorisationGroupsConfig"/> parameters
		/// (including a null value).<para/>
		/// When logging is wanted, valid values should be given for <paramref name="loginLogAddress"/> and
		/// <paramref name="loginLogFilePath"/> or <paramref name="auditTrailAddress"/> and
		/// <paramref name="auditTrailFilePath"/> parameters.
		/// </exception>
		/// <exception cref="SecurityManagerException">
		/// Thrown if:<para/>
		/// - creation of a depended object (i.e. module) fails or<para/>
		/// - specified assemblies or classes are not compatible with the required interfaces.
		/// </exception>
		public static SecurityManager Create(string configFolder,
												ModuleAddress authenticationAddress,
												string authenticationConfig,
											   string autoUserName,
											   string autoPassword,
												ISecurityOptionsManagement securityOptionsManagement,
												ModuleAddress authorisationAddress,
												string authorisationGroupsConfig,
												string authorisationDefinitionsConfig,
												ModuleAddress? loginLogAddress = null,
												string loginLogFilePath = null,
												LogFileInitFrequency loginLogFileInitFrequency = default(LogFileInitFrequency),
												ModuleAddress? auditTrailAddress = null,
												string auditTrailFilePath = null,
												LogFileInitFrequency auditTrailFileInitFrequency = default(LogFileInitFrequency),
											   AppSettingsSection appConfig = null)
		{
			// A blank folder means the current directory. Any other value is made absolute against
			// the current directory, so "cfg" under a current directory of C:\app becomes
			// C:\app\cfg.
			configFolder = string.IsNullOrWhiteSpace(configFolder) ? Directory.GetCurrentDirectory() : Path.GetFullPath(configFolder);

			ILogInLog logInLog = null;
			IAuditTrail logAuditTrail = null;

			// The null check on securityOptionsManagement comes after this block. A null options
			// manager therefore throws only after both log plug-ins have been created and
			// initialised.
			if (loginLogAddress != null)
			{
				logInLog =
					PlugInFactory.CreatePlugIn<ILogInLog>(
						loginLogAddress.Value.AssemblyName, loginLogAddress.Value.ClassName);
				// The log file path is not resolved with GetCompletePath. The plug-in receives
				// configFolder and the raw path separately.
				logInLog.Initialise(configFolder, loginLogFilePath, loginLogFileInitFrequency);
			}

			if (auditTrailAddress != null)
			{
				logAuditTrail =
					PlugInFactory.CreatePlugIn<IAuditTrail>(
						auditTrailAddress.Value.AssemblyName, auditTrailAddress.Value.ClassName);
				logAuditTrail.Initialise(configFolder, auditTrailFilePath, auditTrailFileInitFrequency);
			}

			if (securityOptionsManagement == null)
			{
				throw new ArgumentNullException("securityOptionsManagement");
			}

			var authentication = PlugInFactory.CreatePlugIn<IAuthentication>(authenticationAddress.AssemblyName, authenticationAddress.ClassName);
			authentication.Initialise(false);
			// The users file is given to the module's user management, as the current contracts have it
			if (authentication is IUserManagement)
				((IUserManagement) authentication).Initialise(GetCompletePath(authenticationConfig, configFolder), false);
			// Auto-login credentials reach the plug-in only when it implements
			// IDefaultCredentialsContainer. Otherwise they are ignored, and null values are passed
			// through as they are.
			if(authentication is IDefaultCredentialsContainer)
				((IDefaultCredentialsContainer) authentication).Initialise(autoUserName, autoPassword);

			// This is null when the authentication plug-in does not implement IUserManagement.
			var userManagement = authentication as IUserManagement;

			var authorisation = PlugInFactory.CreatePlugIn<IAuthorisation>(authorisationAddress.AssemblyName, authorisationAddress.ClassName);
			// Both authorisation files are resolved against the same root folder as the
			// authentication file.
			authorisation.Initialise(GetCompletePath(authorisationGroupsConfig, configFolder),
											GetCompletePath(authorisationDefinitionsConfig, configFolder));
			
		    return new SecurityManager(authentication, userManagement, securityOptionsManagement, authorisation,
		                                 logInLog, logAuditTrail, configFolder);
		}

		/// <summary>
		/// Null or empty paths and rooted paths are returned unchanged. A relative path is joined
		/// to configFolder, so "groups.xml" with C:\cfg gives C:\cfg\groups.xml.
		/// </summary>
		private static string GetCompletePath(string originalPath, string configFolder)
		{
			string path = originalPath;
			if (!string.IsNullOrEmpty(originalPath)
				&& !Path.IsPathRooted(originalPath)
				&& !string.IsNullOrEmpty(configFolder))
			{
				path = Path.Combine(configFolder, originalPath);
			}

			return path;
		}

		#endregion private methods
	}
}
