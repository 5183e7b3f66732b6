/*
 * Input for the pre-calculate event, exposing a QC protocol built from the content folder and QC
 * settings instead of the ordinary protocol.
 */
using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    public class PreCalculateEventIn : EventInBase, IPreCalculateScriptIn
    {
        private readonly QCProtocol qcProtocol;

        public PreCalculateEventIn(EventParametersBase parameters) : base(parameters)
        {
            qcProtocol = new QCProtocol(parameters.ContentFolder, parameters.QCSettings);
        }

        private QCProtocol QcProtocol { get { return qcProtocol; } }
        public IQCProtocol Protocol { get { return QcProtocol; } }
        public override void Commit()
        {
            // The base commit runs first for the flags, then the QC protocol commits its own
            // changes.
            base.Commit();
            QcProtocol.Commit();
        }
    }
}
