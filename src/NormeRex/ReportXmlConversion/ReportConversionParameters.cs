/*
 * Holds the settings for one report conversion in mutable properties: the input XML path, the
 * output and DOCX template paths, the engine and target types, the save format, a notification
 * handler and a macro source. ReportExportSettings copies these values into its own read-only
 * fields when it is built. Changes made to a parameters object after that point do not reach an
 * existing settings object. Clone lets a caller derive a variant without changing the original.
 */
using System;
using NormeRex.Data.Roslyn;
using NormeRex.Macro.Desktop;
using NormeRex.Types.Extensions;

namespace NormeRex.ReportXmlConversion
{
    public class ReportConversionParameters : ICloneable<ReportConversionParameters>
    {
        private string xmlReportPath;
        private string outputFilePath;
        private string templateFileDocxPath;
        private ConverterEngineType engineType;
        private TargetType targetType;
        private SaamNotificationHandler notificationHandler;
        private IMacroSource macroSource;

        /// <summary>
        /// Output is Xlsx unless a caller assigns another format.
        /// </summary>
        public  FileSaveFormat Format { get; set; } = FileSaveFormat.Xlsx;

        #region Properties

        public string XmlReportPath
        {
            get { return xmlReportPath; }
            set  { xmlReportPath = value; }
        }

        public string OutputFilePath
        {
            get { return outputFilePath; }
            set { outputFilePath = value; }
        }

        public string TemplateFileDocxPath
        {
            get { return templateFileDocxPath; }
            set { templateFileDocxPath = value; }
        }

        public ConverterEngineType EngineType
        {
            get { return engineType; }
            set { engineType = value; }
        }

        public TargetType TargetType
        {
            get { return targetType; }
            set { targetType = value; }
        }

        public SaamNotificationHandler NotificationHandler
        {
            get { return notificationHandler; }
            set { notificationHandler = value; }
        }

        public IMacroSource MacroSource
        {
            get { return macroSource; }
            set { macroSource = value; }
        }


        #endregion

        /// <summary>
        /// MemberwiseClone makes a shallow copy. The clone therefore shares the same
        /// NotificationHandler and MacroSource references as the original. Reassigning a property
        /// on either object does not affect the other.
        /// </summary>
        public ReportConversionParameters Clone()
        {
            return MemberwiseClone().As<ReportConversionParameters>();
        }
    }
}
