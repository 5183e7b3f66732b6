/*
 * Reads configuration models from resources embedded in the assembly that contains this class.
 * SecurityConfigurationBuilder uses it as the fallback gateway. The registry configuration is not
 * embedded, so each call returns a new, empty object.
 */
using NormeRex.Data;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Security.Data.Models;
using System.IO;
using System.Reflection;

namespace NormeRex.Security.Files
{
	public class EmbeddedConfigurationGateway : IConfigurationReadonlyGateway
	{
		private const string Assets = "Assets";

		public configuration ReadSystemConfiguration()
		{
			return ReadModelFromFile<configuration>("MAD.config");
		}

		public Users ReadUsersConfiguration()
		{
			return ReadModelFromFile<Users>("Users.xml");
		}

		public configuration ReadRegistryConfiguration()
		{
			return new configuration();
		}

		public AuthorisationGroups ReadAuthorisationGroups()
		{
			return ReadModelFromFile<AuthorisationGroups>("AuthorisationGroups.xml");
		}

		public AuthorisationDefinitions ReadAuthorisationDefinitions()
		{
			return ReadModelFromFile<AuthorisationDefinitions>("AuthorisationDefinitions.xml");
		}

		public ElectronicSignatureDefinitions ReadSignatureDefinitions()
		{
			return ReadModelFromFile<ElectronicSignatureDefinitions>("ElectronicSignaturesDefinitions.xml");
		}

		private TModel ReadModelFromFile<TModel>(string fileName)
		{
			using (var stream = ReadFile(fileName))
				return ModelSerializer.DeserializeStream<TModel>(stream, true);
		}
		private Stream ReadFile(string fileName)
		{
			// The resource name joins the runtime type's namespace, Assets and the file name, for
			// example NormeRex.Security.Files.Assets.Users.xml. GetManifestResourceStream returns
			// null when no resource has that name.
			return Assembly.GetExecutingAssembly().GetManifestResourceStream($"{GetType().Namespace}.{Assets}.{fileName}");
		}
	}
}
