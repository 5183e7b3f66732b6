using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Security;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.IO;
using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable ConvertToAutoProperty
// ReSharper disable ConvertNullableToShortForm
namespace NormeRex.Desktop.DataImport
{
	/// <summary>
	/// A stateful type that handles signature file validation and import for the import wizard.
	/// </summary>
	public class SignatureImporter : ISignatureImporter
	{
		#region Privates
		private readonly ICertificateValidator validator;
		private readonly IAuthorizedOperations security;
		private readonly IAssayConfiguration assayConfiguration;
		private readonly string containerName;
		#endregion // Privates

		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="SignatureImporter"/>.
		/// </summary>
		/// <param name="validator">The digital signature certificate validator.</param>
		/// <param name="security">The <see cref="IAuthorizedOperations"/> instance.</param>
		/// <param name="assayConfiguration">The <see cref="IAssayConfiguration"/>.</param>
		public SignatureImporter(
			ICertificateValidator validator, IAuthorizedOperations security, IAssayConfiguration assayConfiguration
		)
		{
			this.validator = validator ?? throw new ArgumentNullException(nameof(validator));
			this.security = security ?? throw new ArgumentNullException(nameof(security));
			this.assayConfiguration = assayConfiguration ?? throw new ArgumentNullException(nameof(assayConfiguration));
			// The container name is computed once, from the assay configuration at construction,
			// and is used to prefix signature names from multi-file sources.
			containerName = ContainerNamingHelper.GetContainerName(AssayConfiguration.SupportedMeasurements.UsePlexContainers);
		}
		#endregion // Constructors

		#region Properties

		private ICertificateValidator Validator => validator;
		private IAuthorizedOperations Security => security;
		private IAssayConfiguration AssayConfiguration => assayConfiguration;
		private String ContainerName => containerName;

		#endregion // Properties

		#region Protected Methods

		/// <summary>
		/// Returns the certificate metadata of the <paramref name="source"/> by validating it.
		/// </summary>
		/// <param name="source">The <see cref="ImportSource"/> to import digital signature certificates.</param>
		/// <returns>The imported and validated signature data array.</returns>
		public MetaDataData[] Import(ImportSource source)
		{
			if ( source == null )
			{
				throw new ArgumentNullException(nameof(source));
			}

			// When security is disabled or the user lacks the certification operation, an empty
			// array is returned instead of an exception, and no file is read.
			if ( !ValidateSecurity() )
			{
				return Array.Empty<MetaDataData>();
			}

			if ( !source.IsSingle )
			{
				// Each file's signatures get the prefix "<container> <index>", with the index
				// counting from 0 in enumeration order, so signatures from different files can be
				// told apart. For example, in the third file "Sig" becomes "<container> 2 Sig".
				return source.EnumerateFiles().SelectMany((file, i) => WithSuffix(GetSignatures(file), $"{ContainerName} {i}")).ToArray();
			}
			return GetSignatures(source.File);
		}

		#endregion // Protected Methods

		#region Helper Methods

		private Boolean ValidateSecurity()
		{
			return Security.IsEnabled && Security.CanPerformOperation(Operations.ImportMeasurementRequiresCertification);
		}

		/// <summary>
		/// The metadata objects are renamed in place, not copied, and only while the sequence is
		/// enumerated; ToArray in Import forces this to happen exactly once.
		/// </summary>
		private IEnumerable<MetaDataData> WithSuffix(IEnumerable<MetaDataData> metaData, String containerName)
		{
			foreach ( MetaDataData data in metaData )
			{
				data.LongName = $"{containerName} {data.LongName}";
				data.ShortName = $"{containerName} {data.ShortName}";
				yield return data;
			}
		}

		private MetaDataData[] GetSignatures(IFile file)
		{
			return Validator.GetCertificateMetaData(file.Path);
		}

		#endregion // Helper Methods
	} // End of the class
} // End of the namespace
