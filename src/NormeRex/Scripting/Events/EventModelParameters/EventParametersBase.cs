/*
 * Shared context bag for event scripts, holding processor data, a UI handle, file and folder
 * paths, launch parameters, sections, the event type, plug-in operation facades, QC settings and
 * current results. Every property is a plain get and set with no validation or side effects. The
 * constructor fills in nothing, so a reader must allow for null in anything its creator did not
 * assign. Subclasses add event-specific values on top and, like this class, need a public
 * parameterless constructor to satisfy the new() constraint of IEventParametersSource.
 */
namespace NormeRex.Scripting.Events.EventModelParameters
{
    using Data.Roslyn;
    using EventModels;
    using System;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Scripts;

    /// <summary>
    /// Because the class derives from MarshalByRefObject, a caller in another application domain
    /// gets a proxy, and its property reads and writes reach this one instance rather than a copy.
    /// </summary>
    public class EventParametersBase : MarshalByRefObject
    {
        private IProcessorData _pmcData;
        private EventScriptUi _eventScritpUi;
        private string _assayProtocolFilePath;
        private AnalysisLaunchParameters _launchParameters;
        private string _dataRootFolderPath;
        private ISections _sections;
        private string _contentFolder;
        private string _logsFilePath;
        private EventType _eventType;
        private IMatrixTransformAnalysisOperations _matrixTransformAnalysisOperations;
        private IEvaluatorFacade _evaluatorFacade;
        private IFlagging _flagging;
        private IProtocolQCGateway _qcSettings;
        private CurrentResultsData _currentResultsData;

        /// <summary>
        /// Leaves every field at its default value; callers populate the bag through the setters
        /// after creation.
        /// </summary>
        public EventParametersBase()
        {
        }

        public IProcessorData ProcessorData
        {
            get
            {
                return _pmcData;
            }
            set
            {
                _pmcData = value;
            }
        }

        public EventScriptUi ScriptUi
        {
            get
            {
                return _eventScritpUi;
            }
            set
            {
                _eventScritpUi = value;
            }
        }

        /// <summary>
        /// Path and folder strings are stored exactly as given; nothing here checks that they exist
        /// or normalizes them.
        /// </summary>
        public string AssayProtocolFilePath
        {
            get
            {
                return _assayProtocolFilePath;
            }
            set
            {
                _assayProtocolFilePath = value;
            }
        }

        public AnalysisLaunchParameters LaunchParameters
        {
            get
            {
                return _launchParameters;
            }
            set
            {
                _launchParameters = value;
            }
        }

        public string DataRootFolderPath
        {
            get
            {
                return _dataRootFolderPath;
            }
            set
            {
                _dataRootFolderPath = value;
            }
        }

        public ISections Sections
        {
            get
            {
                return _sections;
            }
            set
            {
                _sections = value;
            }
        }

        public string ContentFolder
        {
            get
            {
                return _contentFolder;
            }
            set
            {
                _contentFolder = value;
            }
        }

        public string LogsFilePath
        {
            get
            {
                return _logsFilePath;
            }
            set
            {
                _logsFilePath = value;
            }
        }

        /// <summary>
        /// Gets the event type.
        /// </summary>
        public EventType EventType
        {
            get
            {
                return _eventType;
            }
            set
            {
                _eventType = value;
            }
        }

        /// <summary>
        /// Gets access to the Matrix Transfomation analysis operations menbers.
        /// </summary>
        public IMatrixTransformAnalysisOperations MatrixTransformAnalysisOperations
        {
            get
            {
                return _matrixTransformAnalysisOperations;
            }
            set
            {
                _matrixTransformAnalysisOperations = value;
            }
        }

        public IEvaluatorFacade EvaluatorFacade
        {
            get
            {
                return _evaluatorFacade;
            }
            set
            {
                _evaluatorFacade = value;
            }
        }

        public IFlagging Flagging
        {
            get
            {
                return _flagging;
            }
            set
            {
                _flagging = value;
            }
        }

        public IProtocolQCGateway QCSettings
        {
            get
            {
                return _qcSettings;
            }
            set
            {
                _qcSettings = value;
            }
        }

        /// <summary>
        /// CurrentResultsData is immutable, so updating the results means assigning a new instance
        /// here rather than editing the one held.
        /// </summary>
        public CurrentResultsData CurrentResultsData
        {
            get
            {
                return _currentResultsData;
            }
            set
            {
                _currentResultsData = value;
            }
        }
    }
}
