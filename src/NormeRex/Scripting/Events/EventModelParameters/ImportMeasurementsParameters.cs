/*
 * Carries the inputs of a measurement-import event on top of the shared event parameters: one
 * import file, an array of files, the destination type, a layout and the supported measurements.
 * All are plain settable values with no checks and no links between them.
 */
namespace NormeRex.Scripting.Events.EventModelParameters
{
    using NormeRex.Data;
    using NormeRex.PlugIns.ImportMethod;
    using Data.Roslyn;
    using static Data.Layout.LayoutDetails;

    public class ImportMeasurementsParameters : EventParametersBase
    {
        /// <summary>
        /// File and Files are independent slots and nothing ties the single file to the array, so a
        /// reader has to know which one the creator filled; either may be null.
        /// </summary>
        private IImportFile _file;
        private IImportFile[] _files;
        private EventDestinationType _destinationType;
        private Data.Layout.LayoutDetails.Layout _layoutDetails;
        private SupportedMeasurements _measurements;

        /// <summary>
        /// Required by the new() constraint of IEventParametersSource.GetEventParameters.
        /// </summary>
        public ImportMeasurementsParameters()
        {
        }

        public IImportFile File
        {
            get
            {
                return _file;
            }
            set
            {
                _file = value;
            }
        }

        public IImportFile[] Files
        {
            get
            {
                return _files;
            }
            set
            {
                _files = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the event destination used to facilitate
        /// the request for imported data.  The data will potentially be deserialized
        /// based on the value of this parameter.
        /// </summary>
        public EventDestinationType DestinationType
        {
            get
            {
                return _destinationType;
            }
            set
            {
                _destinationType = value;
            }
        }

        public Data.Layout.LayoutDetails.Layout LayoutDetails
        {
            get
            {
                return _layoutDetails;
            }
            set
            {
                _layoutDetails = value;
            }
        }

        public SupportedMeasurements Measurements
        {
            get { return _measurements; }
            set
            {
                _measurements = value;
            }
        }
    }
}
