/*
 * Lets a pre-render script edit the report XML and then saves the result. The report model starts
 * out holding the current results XML. The script changes it through Report, and PostScriptAction
 * checks the final text by deserializing it as a Report before writing it to the report file path.
 */
using System;
using System.IO;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Scripts;
using NormeRex.PlugIns.Scripts.Events;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
    /// <summary>
    /// This event fires upon generation of the Report.  Report XML will be displayed as HTML on the Report tab of 
    /// the application, and can be exported as a TIF, PDF, RTF, or XLS document.
    /// </summary>
    public class PreRenderEventModel : EventBaseWithIn<PreRenderEventIn>, IPreRender<PreRenderEventIn>
    {
        private readonly string _reportFilePath;
        private readonly IReport _report;
        public PreRenderEventModel(PreRenderEventParameters parameters) : base(parameters)
        {
            In = new PreRenderEventIn(parameters);
            
            _report = new ReportEventModel
            {
                XmlDefaultNamespace = parameters.CurrentResultsData.Xml
            };


            _reportFilePath = parameters.ReportFilePath;
        }

        public IReport Report { get { return _report; } }

        public override bool PostScriptAction(out string errorMessage)
        {
            errorMessage = null;
            try
            {
                // Deserializing only checks that the text is a valid report; the result is
                // discarded, and if it throws, the write below never runs, so the report file is
                // left as it was.
                ModelSerializer.DeserializeString<NormeRex.Data.Xml.Report>(Report.XmlDefaultNamespace);
                File.WriteAllText(_reportFilePath, Report.XmlDefaultNamespace);

                return true;
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException is taken to mean the deserializer rejected the XML;
                // any other exception, such as a failed file write, falls to the general catch.
                errorMessage = "Produced report xml is invalid. " +
                               ExceptionHelper.FormatInnerExceptionsMessage(ex);
                return false;
            }
            catch (Exception exception)
            {
                errorMessage = "Unable to save updated report xml. " +
                               ExceptionHelper.FormatInnerExceptionsMessage(exception);
                return false;
            }
        }
    }
}
