namespace NormeRex.PlugIns.Interfaces
{
	/// <summary>
	/// This is an interface to create a certificate that corresponds to the selected data file and cinfigurtion.
	/// </summary>
	public interface ICertificateGenerator
	{
		/// <summary>
		/// Generates a certificate for the passed in dataFilePath.
		/// </summary>
		/// <param name="dataFilePath">The data file path to generate the certificate for.</param>
		/// <remarks>
		/// This method works if configuration has been created using <see cref="DataCertificationMethod.NormeRexDesktop"/>.
		/// </remarks>
		void GenerateCertificate(string dataFilePath);
	}
}
