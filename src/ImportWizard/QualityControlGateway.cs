/*
 * Reads, writes and removes the quality control settings file at the current protocol's settings
 * path in the assay package, and publishes each resulting value to subscribers. The constructor
 * takes storage, package content and package operations from the container, loads the quality
 * control schema bundle for validation, and then subscribes to package content. After that, any
 * protocol change rereads the settings and republishes them. Set validates against the schema
 * before writing. Both Set and Remove publish the new state, which is null after removal.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using NormeRex.Data.XmlValidation;
using NormeRex.Desktop.Analysis.Package;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Packages;
using XmlSchemaValidator = NormeRex.Data.XmlValidation.XmlSchemaValidator;

namespace ImportWizard
{
    class QualityControlGateway : IQCGateway, IReadOnlyQCGateway, IObservable<QualityControl>, IObserver<IAssayPackageProtocol>, System.IDisposable
    {
        readonly System.IDisposable _packageContentObserverHandle;

        readonly XmlSchemaSetResolver _xmlSchemaSetResolver;
        readonly XmlSchemaValidator _xmlSchemaValidator;

        readonly IDependencyContainer _container;
        readonly IFileStorage _fileStorage;
        readonly IAssayPackageContent _packageContent;
        readonly IAssayPackageOperations _packageOperations;

        readonly Observable<QualityControl> _qcObservable = new Observable<QualityControl>();

        public QualityControlGateway(IDependencyContainer container)
        {            
            _container = container ?? throw new System.ArgumentNullException(nameof(container));

            _xmlSchemaSetResolver = new XmlSchemaSetResolver();

            var schemaBundle = SchemaBundles.GetQualityControlSchemaBundle();
            _xmlSchemaValidator = new XmlSchemaValidator(XmlSchemaSetResolver.LoadFromAssemblyResources(schemaBundle));

            _fileStorage = Container.Resolve<IFileStorage>();
            _packageContent = Container.Resolve<IAssayPackageContent>();
            _packageOperations = Container.Resolve<IAssayPackageOperations>();

            // Subscribing comes after every field is set, because a notification calls Get, which
            // needs FileStorage and PackageContent.
            _packageContentObserverHandle = PackageContent.Subscribe(this);
        }

        Observable<QualityControl> QCObservable => _qcObservable;
        System.IDisposable? PackageContentObserverHandle => _packageContentObserverHandle;

        XmlSchemaSetResolver XmlSchemaSetResolver => _xmlSchemaSetResolver;
        XmlSchemaValidator XmlSchemaValidator => _xmlSchemaValidator;

        IDependencyContainer Container => _container;
        IFileStorage FileStorage => _fileStorage;
        IAssayPackageContent PackageContent => _packageContent;

        IAssayPackageOperations PackageOperations => _packageOperations;

        /// <summary>
        /// Read on every use, so it follows whichever protocol the package content holds at that
        /// moment.
        /// </summary>
        string QualityControlFilePath => PackageContent.Protocol.QualityControlSettingsPath;


        public bool Exists()
        {
            return FileStorage.FileExists(QualityControlFilePath);
        }

        public QualityControl? Get()
        {
            // A missing file yields null rather than an error. Remove uses the same check to do
            // nothing when there is nothing to delete.
            if (!Exists()) return null;
            return ModelSerializer.DeserializeString<QualityControl>(FileStorage.ReadAllText(QualityControlFilePath));
        }

        public void Set(QualityControl qualityControl)
        {
            if (qualityControl == null) throw new System.ArgumentNullException(nameof(qualityControl));

            // Validation runs before any write, so invalid settings throw and leave the stored
            // file unchanged.
            Validate(qualityControl);

            var xml = ModelSerializer.SerializeToString(qualityControl);

            PackageOperations.AddOrUpdateProtocolContent(QualityControlFilePath, xml);

            OnCompleted(qualityControl);
        }

        public void Remove()
        {
            if (!Exists()) return;

            PackageOperations.DeleteProtocolContent(QualityControlFilePath);

            // Publishing null tells subscribers that the settings no longer exist.
            OnCompleted(null);
        }

        void Validate(QualityControl qualityControl)
        {
            var xml = ModelSerializer.SerializeToString(qualityControl);

            IReadOnlyList<string> validationMessages = XmlSchemaValidator.Validate(xml);

            // Any validation message at all rejects the object. The messages are combined into CSV
            // text that becomes the exception message.
            if(validationMessages.Any())
            {
                throw new System.Xml.Schema.XmlSchemaValidationException(CsvFormatter.ConvertToCsv(validationMessages));
            }
        }

        public System.IDisposable Subscribe(IObserver<QualityControl?> observer)
        {
            return QCObservable.Subscribe(observer);
        }

        void OnCompleted(QualityControl? value)
        {
            QCObservable.Track(value);
        }

        /// <summary>
        /// On every protocol change the settings are reread from storage. Subscribers get null if
        /// the file is absent.
        /// </summary>
        public void OnChanged(IAssayPackageProtocol value)
        {
            OnCompleted(Get());
        }

        /// <summary>
        /// Only the validator, which this class created, is disposed here. Services resolved from
        /// the container are left to their owner.
        /// </summary>
        public void Dispose()
        {
            PackageContentObserverHandle?.Dispose();

            XmlSchemaValidator?.Dispose();
        }
    }
}
