namespace NormeRex.Tests
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using log4net;
    using log4net.Appender;
    using NormeRex.DataCertification;
    using NormeRex.DataCertification.Gateways;
    using NormeRex.DataCertification.Validator.Enums;
    using NormeRex.Desktop.DataCertification;
    using NormeRex.Desktop.Logging;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Interfaces;
    using NormeRex.PlugIns.IO;
    using Xunit;
    using Common = NormeRex.DataCertification.Common;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// Data certification as the desktop container joins it: RegisterCertificationTypes, then
    /// the desktop's generator and validators; the PC fingerprint is read through RegistryConfigGateway.
    /// </summary>
    [Collection("log4net")]
    public class DataCertificationTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly Settings settings = new Settings();
        private readonly DependencyContainer container = new DependencyContainer();

        public DataCertificationTests()
        {
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());

            // As NormeRexDesktopContainer registers certification, over the project's in-memory storage.
            container.RegisterSingleton<ILog, Log>();
            container.RegisterSingleton<IPrimitiveStorage, MemoryStorage>();
            container.RegisterInstance(FileOperations.Default);
            container.RegisterInstance<ICertificateValidationSettings>(settings);
            ((IDependencyContainer)container).RegisterCertificationTypes();
            container.RegisterSingleton<ICertificateGenerator, NormeRexCertificateGenerator>();
            SetFingerPrint("PC-1");
        }

        public void Dispose()
        {
            container.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CertifiedFileValidatesAndAChangedByteIsRefused()
        {
            Assert.IsType<NormeRexCertificateGenerator>(container.Resolve<ICertificateGenerator>());
            Assert.Same(container.Resolve<IValidator>(), container.Resolve<IValidator>());
            var data = WriteData("plate.csv", "A1;1.25\r\nA2;3.50\r\n");

            container.Resolve<ICertificateGenerator>().GenerateCertificate(data);

            var validator = container.Resolve<NormeRexCertificateValidator>();
            Assert.Equal(data + ".normerexcert.xml", validator.GetCertificateFilePath(data));
            Assert.Null(validator.ValidateFile(data));
            Assert.Equal(3, validator.GetCertificateMetaData(data).Length);

            ChangeOneByte(data);
            Assert.Contains("The data in the file has changed for " + data + ".", validator.ValidateFile(data));
        }

        [Fact]
        public void EachCertificationMethodRoundTripsThroughTheResolvedGeneratorAndValidator()
        {
            var generator = container.Resolve<IGenerator>();
            var validator = container.Resolve<IValidator>();
            foreach (CertificationMethod method in Constants.GetAvailableCertificationMethods())
            {
                var data = WriteData(method + ".txt", "Counts 1024");
                generator.GenerateCertificateFile(data, "ID", method, "PC-1");
                Assert.Empty(validator.ValidateCertificateFile(data, "ID", data + ".normerexcert.xml", method, true, "PC-1"));
                Assert.Equal(new[] { "The certificate file was not created by the expected primary application" },
                    validator.ValidateCertificateFile(data, "Other", data + ".normerexcert.xml", method, false, "PC-1"));
            }
        }

        [Fact]
        public void CertifiedOnThisPcIsCheckedAgainstTheStoredFingerPrint()
        {
            var data = WriteData("run.xml", "<run/>");
            container.Resolve<ICertificateGenerator>().GenerateCertificate(data);
            var validator = container.Resolve<NormeRexCertificateValidator>();
            Assert.Equal("PC-1", container.Resolve<IRegistryGateway>().LoadPcFingerPrint());

            SetFingerPrint("PC-2");
            Assert.Null(validator.ValidateFile(data));
            settings.IsLocalCertificateRequired = true;
            Assert.Equal("The certificate file was not created on this PC for " + data + ".", validator.ValidateFile(data));

            SetFingerPrint("PC-1");
            Assert.Null(validator.ValidateFile(data));
            SetFingerPrint("");
            Assert.False(container.Resolve<IRegistryGateway>().IsPcFingerPrintPresent());
            Assert.Equal("Error in file validation", validator.ValidateFile(data));
        }

        [Fact]
        public void MissingOrCorruptedCertificateAndMissingDataAreReported()
        {
            var data = WriteData("plate.csv", "A1;1");
            var validator = container.Resolve<NormeRexCertificateValidator>();
            Assert.Equal("Certificate file not found for " + data + ".", validator.ValidateFile(data));

            File.WriteAllText(data + ".normerexcert.xml", "<root><fileData>");
            Assert.Equal("The certificate file is corrupted for " + data + ".", validator.ValidateFile(data));

            var generator = container.Resolve<IGenerator>();
            Assert.Throws<FileNotFoundException>(() => generator.GenerateCertificateFile(Path.Combine(folder, "none.csv"), "ID", CertificationMethod.HashSha256, "PC-1"));
            Assert.Throws<ArgumentException>(() => generator.GenerateCertificateFile(data, "", CertificationMethod.HashSha256, "PC-1"));
        }

        [Theory]
        [InlineData(".md5")]
        [InlineData(".sha256")]
        public void InstrumentHashFileValidatesAndAChangedByteIsRefused(string extension)
        {
            var validator = extension == ".md5"
                ? (ICertificateValidator)container.Resolve<NivoCertificateValidator>()
                : container.Resolve<SHA256HashCertificateValidator>();
            var data = WriteData("export.xlsx", "Nivo export");
            Assert.Equal(data + extension, validator.GetCertificateFilePath(data));
            Assert.Equal("Certificate file '" + data + extension + "' does not exist.", validator.ValidateFile(data));

            // The instrument writes the hash beside the file: MD5 as lower-case hex, SHA-256 as Base64.
            var bytes = File.ReadAllBytes(data);
            File.WriteAllText(data + extension, extension == ".md5"
                ? BitConverter.ToString(MD5.Create().ComputeHash(bytes)).Replace("-", "").ToLowerInvariant()
                : Convert.ToBase64String(SHA256.Create().ComputeHash(bytes)));
            Assert.Null(validator.ValidateFile(data));

            ChangeOneByte(data);
            Assert.Equal(new[] { "The data in the file has changed." }, validator.ValidateFiles(new[] { data }));
        }

        [Fact]
        public void AHashCertificateGivenForAnotherFileIsCheckedAgainstTheDataFile()
        {
            var validator = container.Resolve<SHA256HashCertificateValidator>();
            var data = WriteData("export.xlsx", "Nivo export");
            var other = WriteData("other.xlsx", "Other export");
            File.WriteAllText(other + ".sha256", Convert.ToBase64String(SHA256.Create().ComputeHash(File.ReadAllBytes(other))));
            Assert.Null(validator.ValidateFile(other, other + ".sha256"));

            Assert.Equal("The data in the file has changed.", validator.ValidateFile(data, other + ".sha256"));
        }

        [Fact]
        public void OlderDesktopPathChecksTheFingerPrintStoredInTheRegistry()
        {
            // The shared desktop's DataCertification: the common RegistryGateway, the Generator and the Validator.
            // Mono keeps the machine registry in MONO_REGISTRY_PATH, read at its first use.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(folder, "registry"));
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\NormeRex\Common"))
            {
                key.SetValue("PCFingerPrint", "PC-1");
                key.SetValue("HideCertificateFiles", "0");
            }
            var data = WriteData("plate.csv", "A1;1.25");
            var certificate = Common.Gateways.XmlGateway.GetCertificateFileName(data);
            var fingerPrint = Common.Gateways.RegistryGateway.LoadPcFingerPrint();

            DataCertification.Generator.Generator.GenerateCertificateFile(data, "ID", Common.CertificationMethod.HashSha256, fingerPrint);
            Assert.Empty(DataCertification.Validator.Validator.ValidateCertificateFile(data, "ID", certificate, Common.CertificationMethod.HashSha256, true, fingerPrint));
            Assert.Equal(ValidationErrorCode.CertificateFileCreatedOnAnotherPc, Assert.Single(
                DataCertification.Validator.Validator.ValidateCertificateFile(data, "ID", certificate, Common.CertificationMethod.HashSha256, true, "PC-2")));

            ChangeOneByte(data);
            Assert.Contains(ValidationErrorCode.DataFileDataChanged,
                DataCertification.Validator.Validator.ValidateCertificateFile(data, "ID", certificate, Common.CertificationMethod.HashSha256, false, fingerPrint));
        }

        private void SetFingerPrint(string fingerPrint)
        {
            container.Resolve<IPrimitiveStorage>().Machine["Common"].SetString("PCFingerPrint", fingerPrint);
        }

        private string WriteData(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        private static void ChangeOneByte(string path)
        {
            var modified = File.GetLastWriteTimeUtc(path);
            var bytes = File.ReadAllBytes(path);
            bytes[bytes.Length - 2] ^= 0x01;
            File.WriteAllBytes(path, bytes);
            File.SetLastWriteTimeUtc(path, modified);
        }

        private class Settings : ICertificateValidationSettings
        {
            public bool IsLocalCertificateRequired { get; set; }
        }
    }
}
