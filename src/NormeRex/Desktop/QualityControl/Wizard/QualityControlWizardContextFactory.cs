/*
 * Builds the wizard context for the three entry points of QualityControlWizard. For a new QC it
 * wraps the data source's files in a fresh QualityControl. An in-memory QC is passed on as given.
 * For a file path it deserializes the file, checks that it has a Files section, and fills in the
 * folder from the data source if that section has none. Any failure on the file path shows a
 * message box, is logged and returns null, which RunWizard reports as a failed result.
 */
using System;
using System.IO;
using System.Windows;
using NormeRex.PlugIns.Desktop;
using NormeRex.PlugIns.IO;
using NormeRex.Common;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.QualityControl.Wizard
{
    public class QualityControlWizardContextFactory
    {
        private readonly IMessageBoxManager _messageBoxManager;
        private readonly IProtectedFileOperations _fileOperations;
        private readonly IFileStorage _fileStorage;
        private readonly ISandbox _sandbox;

        public QualityControlWizardContextFactory(IMessageBoxManager messageBoxManager, IProtectedFileOperations fileOperations, IFileStorage fileStorage, ISandbox sandbox)
        {
            if (messageBoxManager == null)
            {
                throw new ArgumentNullException(nameof(messageBoxManager));
            }

            _messageBoxManager = messageBoxManager;
            // All four dependencies are required; a null argument throws when the factory is
            // constructed.
            _fileOperations = fileOperations ?? throw new ArgumentNullException(nameof(fileOperations));
            _fileStorage = fileStorage ?? throw new ArgumentNullException(nameof(fileStorage));
            _sandbox = sandbox ?? throw new ArgumentNullException(nameof(sandbox));
        }

        private IMessageBoxManager MessageBoxManager => _messageBoxManager;

        private IProtectedFileOperations FileOperations => _fileOperations;

        private IFileStorage FileStorage => _fileStorage;

        private ISandbox Sandbox => _sandbox;

        public QualityControlWizardContext CreateContext(QualityControlWizardSettings wizardSettings)
        {
            // Only the Files section is set here; every other part of the new QC keeps the
            // defaults of its type.
            var settings = new Data.Xml.QualityControl
            {
                Files = wizardSettings.DataSource.ToSettings()
            };

            var context = QualityControlWizardContext.CreateNew(settings, wizardSettings.Current);

            return context;
        }

        public QualityControlWizardContext CreateContext(Data.Xml.QualityControl qualityControl, QualityControlWizardSettings wizardSettings)
        {
            // The data source in the wizard settings is not consulted on this path.
            return QualityControlWizardContext.CreateExistingInternal(qualityControl, wizardSettings.Current);
        }

        public QualityControlWizardContext CreateContext(string qcFilePath, QualityControlWizardSettings wizardSettings)
        {
            try
            {
                var settings = DeserializeQualityControl(qcFilePath);

                // A null document and a missing Files section both end here, and the exception is
                // handled by the catch below.
                if (settings?.Files == null)
                {
                    throw new Exception("The QC File does not contain the valid Files section.");
                }

                // Fills the loaded section before the context is created, so the wizard sees a
                // folder even when the file had none.
                wizardSettings.DataSource.SetFolderIfEmpty(settings.Files);

                return QualityControlWizardContext.CreateExistingExternal(settings, qcFilePath, wizardSettings.Current);

            }
            catch (Exception e)
            {
                // Every exception lands here, including the one thrown above. The user sees one
                // generic message while the log records the path and the exception.
                MessageBoxManager.Show("QC file does not contain valid configuration data.", "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Hand);

                Logger.Error($"Failed to deserialize .qc.xml file: {qcFilePath}.", e);

                // RunWizard turns this null into a failed result.
                return null;
            }
        }

        private Data.Xml.QualityControl DeserializeQualityControl(string qcFilePath)
        {
            return FileOperations.Deserialize<Data.Xml.QualityControl>(qcFilePath, false);
        }

    }
}
