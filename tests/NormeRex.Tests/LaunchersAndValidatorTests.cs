namespace NormeRex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using log4net;
    using log4net.Appender;
    using NormeRex.DataCertification;
    using NormeRex.Desktop.DataCertification;
    using NormeRex.Desktop.DataCertification.Validator.ViewModels;
    using NormeRex.Desktop.Logging;
    using NormeRex.Desktop.Shared;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Interfaces;
    using Xunit;
    using ILog = NormeRex.PlugIns.Logging.ILog;

    /// <summary>
    /// The Certificate Validator's output, beneath its screen.
    /// </summary>
    [Collection("log4net")]
    public class LaunchersAndValidatorTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public LaunchersAndValidatorTests()
        {
            var repository = LogManager.GetRepository(typeof(Log).Assembly);
            if (!repository.Configured)
                log4net.Config.BasicConfigurator.Configure(repository, new MemoryAppender());
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ValidatorRaisesItsOutputWithTheValidatorsMessagesAfterAValidation()
        {
            using (var container = new DependencyContainer())
            {
                container.RegisterSingleton<ILog, Log>();
                var viewModel = StartValidator(container);
                var data = Path.Combine(folder, "plate.csv");
                File.WriteAllText(data, "A1;1.25\r\n");
                container.Resolve<ICertificateGenerator>().GenerateCertificate(data);

                // The view shows the output as one text, so it reads the messages only when the output is raised.
                string[] shown = null;
                viewModel.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(MainWindowViewModel.ValidationOutput))
                        shown = viewModel.ValidationOutput.ToArray();
                };
                typeof(MainWindowViewModel).GetField("_filePath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(viewModel, data);
                viewModel.ValidateCommand.Execute(null);

                Assert.True(viewModel.IsValid);
                Assert.Equal(new[]
                {
                    "File to validate: " + data,
                    "Certificate file: " + data + ".normerexcert.xml",
                    "NormeRex Desktop certification method is used.",
                    "The file was validated successfully against its certificate file."
                }, shown);
            }
        }

        /// <summary>
        /// As the Validator's App goes on once its licence checks have passed: the certification types, then the App's
        /// own three singletons (internal to the Validator's code), then the main view model.
        /// </summary>
        private static MainWindowViewModel StartValidator(DependencyContainer container)
        {
            container.RegisterSingleton<IPrimitiveStorage, MemoryStorage>();
            container.RegisterInstance(NormeRex.PlugIns.IO.FileOperations.Default);
            container.RegisterInstance<ICertificateValidationSettings>(new CertificateSettings());
            ((IDependencyContainer)container).RegisterCertificationTypes();
            container.RegisterSingleton<ICertificateGenerator, NormeRexCertificateGenerator>();
            container.Resolve<IPrimitiveStorage>().Machine["Common"].SetString("PCFingerPrint", "PC-1");
            foreach (var name in new[] { "CertificateFileValidationService", "CertificateValidatorFactory", "ValidationLog" })
            {
                var type = typeof(MainWindowViewModel).Assembly.GetType("CertificateValidation." + name, true);
                typeof(IDependencyContainer).GetMethods()
                    .Single(m => m.Name == nameof(IDependencyContainer.RegisterSingleton) && m.GetGenericArguments().Length == 1 && m.GetParameters().Length == 0)
                    .MakeGenericMethod(type).Invoke(container, null);
            }
            return container.Resolve<MainWindowViewModel>();
        }

        private class CertificateSettings : ICertificateValidationSettings
        {
            public bool IsLocalCertificateRequired { get; set; }
        }
    }
}
