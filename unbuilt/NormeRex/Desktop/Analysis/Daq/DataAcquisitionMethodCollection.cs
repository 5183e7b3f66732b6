/*
 * Loads data acquisition method definitions from XML files, presents them to a view as a
 * selectable list, and writes them back to a folder. Load deserializes each file into a
 * DaqMethodModel, wraps it with its file name, and marks the collection as uninitialized.
 * Initialize then runs once per load: it works out one shared manual-data flag, prepares every
 * method against the data hub and callback, and selects the first method. Save writes each
 * method's current data model back under the file name it was loaded from.
 */
namespace NormeRex.Desktop.Analysis.Daq
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    using GalaSoft.MvvmLight;

    using NormeRex.Common.Logger;
    using NormeRex.Desktop.Analysis.Core;
    using NormeRex.Desktop.Analysis.Models;

    public class DataAcquisitionMethodCollection : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Keeps methods in load order, and index-based selection relies on that order.
        /// </summary>
        private readonly List<DataAcquisitionMethod> methods = new List<DataAcquisitionMethod>();

        private bool isInitialized;

        private bool hasMethods;

        private bool allowManualData;

        private bool hasMultipleMethods;

        private DataAcquisitionMethod selectedMethod;

        #endregion

        #region Constructors and Destructors

        public DataAcquisitionMethodCollection()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the backing list itself, not a copy. HasMethods and HasMultipleMethods are
        /// recomputed only by Load.
        /// </summary>
        public ICollection<DataAcquisitionMethod> Methods
        {
            get
            {
                return this.methods;
            }
        }

        public bool HasMethods
        {
            get
            {
                return this.hasMethods;
            }

            private set
            {
                this.hasMethods = value;
            }
        }

        public bool AllowManualData
        {
            get
            {
                return this.allowManualData;
            }

            private set
            {
                this.allowManualData = value;
            }
        }

        public bool HasMultipleMethods
        {
            get
            {
                return this.hasMultipleMethods;
            }

            private set
            {
                this.hasMultipleMethods = value;
            }
        }

        public DataAcquisitionMethod SelectedMethod
        {
            get
            {
                return this.selectedMethod;
            }

            // Private, so outside code selects through SelectedMethodIndex. The reference check
            // stops repeat notifications, and the index notification is raised too because the
            // index getter derives from this field.
            private set
            {
                if (this.selectedMethod == value)
                {
                    return;
                }

                this.selectedMethod = value;
                this.RaisePropertyChanged("SelectedMethod");
                this.RaisePropertyChanged("SelectedMethodIndex");
            }
        }

        public int SelectedMethodIndex
        {
            get
            {
                // Yields -1 when nothing is selected or the selected method is not in the list.
                return this.methods.IndexOf(this.selectedMethod);
            }

            set
            {
                // Out-of-range values, including -1, are ignored and leave the selection
                // unchanged; with three methods only 0 to 2 take effect.
                if (value > -1 && value < this.methods.Count)
                {
                    this.SelectedMethod = this.methods[value];
                }
            }
        }

        public bool IsInitialized
        {
            get
            {
                return this.isInitialized;
            }
        }

        #endregion

        #region Public Methods and Operators

        public void Load(IEnumerable<string> daqFilePaths)
        {
            // Clearing first makes Load replace the list rather than append to it.
            this.methods.Clear();

            var serializer = new XmlSerializer(typeof(DaqMethodModel));
            var readerSettings = new XmlReaderSettings();
            foreach (var daqPath in daqFilePaths)
            {
                XmlReader reader = null;
                // A file that fails to open or deserialize is logged and skipped, so the remaining
                // files still load.
                try
                {
                    reader = XmlReader.Create(daqPath, readerSettings);
                    // Only the file name is kept, which Save later combines with its own target
                    // folder.
                    var daqMethod = new DataAcquisitionMethod((DaqMethodModel)serializer.Deserialize(reader), Path.GetFileName(daqPath));

                    this.methods.Add(daqMethod);
                }
                catch (Exception ex)
                {
                    Write.Error("Daq file load error: ", ex);
                }
                finally
                {
                    // The null-conditional covers XmlReader.Create throwing before reader is
                    // assigned.
                    reader?.Close();
                }
            }

            this.HasMethods = this.methods.Any();
            this.HasMultipleMethods = this.methods.Count > 1;
            // Forces the next Initialize call to prepare the newly loaded methods.
            this.isInitialized = false;
        }

        public void Save(string folderPath)
        {
            var serializer = new XmlSerializer(typeof(DaqMethodModel));
            var writerSettings = new XmlWriterSettings();
            foreach (var daqMethod in this.methods)
            {
                // Any existing file with the same name in folderPath is overwritten.
                using (var writer = XmlWriter.Create(Path.Combine(folderPath, daqMethod.SourceFileName), writerSettings))
                {
                    serializer.Serialize(writer, daqMethod.GetDataModel());
                }
            }
        }

        public void Initialize(AssayProtocolDataHub dataHub, DaqMethodEnvironmentCallback callback)
        {
            // Repeat calls do nothing until the next Load.
            if (this.isInitialized)
            {
                return;
            }

            if (this.HasMethods)
            {
                // Manual data is allowed only if no method forbids it, and an unspecified flag
                // counts as allowing it; flags of unspecified, true and false give false.
                this.AllowManualData = this.methods.All(
                    m =>
                    {
                        if (m.GetDataModel().AllowManualDataSpecified)
                        {
                            return m.GetDataModel().AllowManualData;
                        }

                        return true;
                    });

                foreach (var dataProvider in this.methods)
                {
                    dataProvider.InitializeImplementation(dataHub, callback);
                    // Every method gets the same combined flag, replacing its own setting.
                    dataProvider.AllowManualData = this.AllowManualData;
                }

                // This is reached only when at least one method exists, so First cannot throw.
                this.SelectedMethod = this.methods.First();
            }

            // This is set even with no methods, so an empty collection also counts as initialized.
            this.isInitialized = true;
        }

        #endregion
    }
}
