/*
 * Maps each security configuration model to a fixed file name in the protected folder. It reads a
 * file with up to three retries and writes it with the folder's Serialize. System, users, groups
 * and definitions reads return null when the file cannot be loaded, while the registry read
 * returns an empty configuration. Each Write method serialises to the same path property as its
 * matching Read, so a write followed by a read reaches the same file.
 */
using System;
using System.IO;
using System.Threading;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;

namespace NormeRex.Security.Files
{
    /// <summary>
    ///     Gateway between security configuration objects and repositories that serialize or deserialize them from/to XML.
    /// </summary>
    public class ConfigurationFilesGateway :  IConfigurationFilesGateway
	{
		private readonly IProtectedFolder protectedFolder;
		private readonly ILog log;

        /// <summary>
        /// The cast sends the call to the IProtectedFolder constructor. Without it, overload
        /// resolution would choose this constructor again and call itself.
        /// </summary>
        public ConfigurationFilesGateway(IProtectedManagerFolder protectedFolder, ILog log) : this((IProtectedFolder)protectedFolder, log) { }

        public ConfigurationFilesGateway(IProtectedFolder protectedFolder, ILog log)
		{
			this.protectedFolder = protectedFolder ?? throw new ArgumentNullException(nameof(protectedFolder));
			this.log = log ?? throw new ArgumentNullException(nameof(log));
		}

		private IProtectedFolder ProtectedFolder { get { return this.protectedFolder; } }

		private ILog Log { get { return this.log; } }

        /// <summary>
        /// The path is read from the folder each time, and every file path property rebuilds its
        /// path from it on each access.
        /// </summary>
        public string FolderPath { get { return ProtectedFolder.Folder.Path; } }

		#region ISystemReadonlyGateway Members

		/// <summary>
		/// Reads the system configuration file in the configuration folder, and returns null if it cannot be read.
		/// </summary>
		public configuration ReadSystemConfiguration()
		{
			return this.LoadFile<configuration>(this.SystemConfigurationFile);
		}

		public void WriteSystemConfiguration(configuration configuration)
		{
			this.ProtectedFolder.Serialize(SystemConfigurationFile, configuration);
		}

		private string SystemConfigurationFile { get { return this.BuildConfigFilePath("MAD.config"); } }

		#endregion 

		#region IUsersReadonlyGateway Members

		/// <summary>
		/// Reads the users configuration file in the configuration folder, and returns null if it cannot be read.
		/// </summary>
		public Users ReadUsersConfiguration()
		{
			return this.LoadFile<Users>(this.UsersConfigurationFile);
		}

		public void WriteUsersConfiguration(Users users)
		{
			this.ProtectedFolder.Serialize(UsersConfigurationFile, users);
		}

		private string UsersConfigurationFile { get { return this.BuildConfigFilePath("Users.xml"); } }

		#endregion 

		#region IRegistryGateway Members

		/// <summary>
		/// Reads the registry configuration file in the configuration folder, and returns an empty configuration if it cannot be read.
		/// </summary>
		public configuration ReadRegistryConfiguration()
		{
			// Unlike the other reads, this one supplies a default, so callers always get a
			// configuration object.
			return this.LoadFile(this.RegistryConfigurationFile, new configuration());
		}

		public void WriteRegistryConfiguration(configuration configuration)
		{
			this.ProtectedFolder.Serialize(RegistryConfigurationFile, configuration);
		}

		private string RegistryConfigurationFile { get { return this.BuildConfigFilePath("Registry.config"); } }

		#endregion 

		#region IAuthorisationGroupsReadonlyGateway Members

		public AuthorisationGroups ReadAuthorisationGroups()
		{
			return this.LoadFile<AuthorisationGroups>(this.AuthorisationGroupsFile);
		}

		public void WriteAuthorisationGroups(AuthorisationGroups groups)
		{
			this.ProtectedFolder.Serialize(this.AuthorisationGroupsFile, groups);
		}

		private string AuthorisationGroupsFile { get { return this.BuildConfigFilePath("AuthorisationGroups.xml"); } }

		#endregion 

		#region IAuthorisationDefinitionsReadonlyGateway Members

		public AuthorisationDefinitions ReadAuthorisationDefinitions()
		{
			return this.LoadFile<AuthorisationDefinitions>(this.AuthorisationDefinitionsFile);
		}

		public void WriteAuthorisationDefinitions(AuthorisationDefinitions definitions)
		{
			this.ProtectedFolder.Serialize(this.AuthorisationDefinitionsFile, definitions);
		}

		private string AuthorisationDefinitionsFile { get { return this.BuildConfigFilePath("AuthorisationDefinitions.xml"); } }

		#endregion

		#region IElectronicSignatureDefinitionsReadonlyGateway Members

		public ElectronicSignatureDefinitions ReadSignatureDefinitions()
		{
			return this.LoadFile<ElectronicSignatureDefinitions>(this.SignatureDefinitionsFile);
		}

		public void WriteSignatureDefinitions(ElectronicSignatureDefinitions definitions)
		{
			this.ProtectedFolder.Serialize(this.SignatureDefinitionsFile, definitions);
		}

		private string SignatureDefinitionsFile { get { return this.BuildConfigFilePath("ElectronicSignaturesDefinitions.xml"); } }

		#endregion

		private string BuildConfigFilePath(string fileName)
		{
			return Path.Combine(this.FolderPath, fileName);
		}

		/// <summary>
		/// With no defaultValue given, T's default is returned, which is null for the model classes
		/// used here.
		/// </summary>
		private T LoadFile<T>(string file, T defaultValue = default(T))
		{
            // Makes up to three attempts. The wait after each failed attempt is 200, 400 and then
            // 600 ms, including after the last failure. In total that is 1200 ms before
            // defaultValue is returned.
            for (var i = 0; i < 3; i++)
            {
                // A load that succeeds but yields null is not retried; it returns defaultValue at
                // once.
                if (this.TryLoadFile(file, out T result))
                    return result == null ? defaultValue : result;

                Thread.Sleep(200 * (i + 1));
            }

            return defaultValue;
		}

        private bool TryLoadFile<T>(string file, out T result)
        {
            // Keeps the out value defined when Deserialize throws.
            result = default(T);

            try
            {
                result = this.ProtectedFolder.Deserialize<T>(file, false);
                return true;
            }
            catch (ApplicationUserMessageException)
            {
                // Rethrown so that this exception stops the retries and reaches the caller.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and counts as a failed attempt, so one read can log
                // up to three errors.
                Log.Error("File " + file + " could not be accessed.", ex);
                return false;
            }
        }
    }
}
