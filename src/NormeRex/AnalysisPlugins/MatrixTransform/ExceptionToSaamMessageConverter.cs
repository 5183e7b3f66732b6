/*
 * Turns exceptions raised during matrix-transform analysis into SAAM messages for display. Convert
 * hands the exception to ConvertSpecific, which tests it against a fixed sequence of exception
 * types. The matching GetMessage overload builds the user text, which is wrapped through
 * CreateSaamMessage or, for transform configuration errors, in a message built directly. Most
 * GetMessage overloads join a prefix sentence to the exception's own Message through the
 * two-argument overload, and GetTrailingText adds optional fragments only when they have text.
 * Every message carries the same notification kind.
 */
using System;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.PlugIns.Saam;
using SaamMessage = NormeRex.PlugIns.Saam.PluginSaamMessageInfo;

namespace NormeRex.AnalysisPlugins.MatrixTransform
{
    public class ExceptionToSaamMessageConverter
    {
        /// <summary>
        /// Shared by both construction paths, so every converted exception is reported under the
        /// calculation-errors notification.
        /// </summary>
        private static NotificationKind NotificationKind
        {
            get { return MtaKnownNotifications.CalculationErrorsOccurred; }
        }
        
        public PluginSaamMessageInfo Convert(Exception exception)
        {
            return ConvertSpecific(exception);
        }
        
        #region Private methods
        
        /// <summary>
        /// Checks run in order and the first match returns, so an exception that matches several
        /// checks gets the earliest branch. Anything unmatched falls through to an error message
        /// that shows only ex.Message, with no log view.
        /// </summary>
        private PluginSaamMessageInfo ConvertSpecific(Exception ex)
        {
            // Built directly rather than through CreateSaamMessage because it passes true instead
            // of false as the fourth constructor argument and forces the log view. It also copies
            // the transform number, help topic and property name from the exception.
            if (ex is InvalidTransformConfigurationException configurationException)
                return new SaamMessage(
                    NotificationKind,
                    GetMessage(configurationException),
                    SaamMessageType.Error, true, true, "")
                {
                    ShouldRaiseLogView = true,
                    UTransformIndex = configurationException.UTransformNumber,
                    HelpTopicId = configurationException.HelpTopicId,
                    PropertyName = configurationException.PropertyName
                };

            if (ex is InvalidReportContentConfigurationException reportContentConfigurationException)
                return CreateSaamMessage(GetMessage(reportContentConfigurationException), SaamMessageType.Error, null,
                    true, string.Empty);

            if (ex is InvalidMacrosConfigurationException macrosConfigurationException)
                return CreateSaamMessage(GetMessage(macrosConfigurationException), SaamMessageType.Error, null, false,
                    string.Empty);

            if (ex is SampleTableColumnIndexOutOfRangeException sampleTableColumnIndexOutOfRange)
                return CreateSaamMessage(GetMessage(sampleTableColumnIndexOutOfRange),
                    SaamMessageType.Warning, null, false, string.Empty);

            if (ex is InvalidLayoutException invalidLayoutException)
                return CreateSaamMessage(GetMessage(invalidLayoutException), SaamMessageType.Error, null, false,
                    string.Empty);

            // This is the only branch that passes an empty help topic instead of null, and the
            // only one that takes the log-view flag from the exception's HasLogs.
            if (ex is CommonConfigurationException commonConfigurationException)
                return CreateSaamMessage(GetMessage(commonConfigurationException), SaamMessageType.Error,
                    string.Empty, commonConfigurationException.HasLogs, string.Empty);

            if (ex is AllContainersExcludedException allContainersExcludedException)
                return CreateSaamMessage(GetMessage(allContainersExcludedException), SaamMessageType.Error, null, false,
                    string.Empty);

            if (ex is ReportImageSizeException reportImageSizeException)
                return CreateSaamMessage(GetMessage(reportImageSizeException), SaamMessageType.Warning, null, false,
                    string.Empty);

            return CreateSaamMessage(ex.Message, SaamMessageType.Error, null, false, string.Empty);
        }

        private string GetMessage(AllContainersExcludedException ex)
        {
            var containerNameSg = ContainerNamingHelper.ContainerNameSg(ex.IsMultiplex, ex.IsRack);
            var containerNamePl = ContainerNamingHelper.ContainerNamePl(ex.IsMultiplex, ex.IsRack);
            var tabHeader = ContainerNamingHelper.GetTabHeader(ex.IsMultiplex, ex.IsRack);
            return "All " + containerNamePl + " are marked as excluded from analysis. To perform data analysis please include at least one " + containerNameSg + " from Measurements | " + tabHeader + ".";
        }
        
        /// <summary>
        /// Example: UTransformNumber 3 and TransformName "Norm" give "...error in the transform 3.
        /// Norm.", then a blank line, then ex.Message.
        /// </summary>
        private string GetMessage(InvalidTransformConfigurationException ex)
        {
            return GetMessage("The data analysis could not be completed because there is a configuration error in the transform" +
                              GetTrailingText(ex.UTransformNumber) + "." + GetTrailingText(ex.TransformName),
                ex.Message);
        }
        
        /// <summary>
        /// Example: element name "Chart" and id 7 give "...error in the Chart report element 7."
        /// before the details. An empty part is dropped together with its leading space.
        /// </summary>
        private string GetMessage(InvalidReportContentConfigurationException ex)
        {
            return GetMessage("The data analysis could not be completed because there is a configuration error in the" +
                              GetTrailingText(ex.ReportElementName) + " report element" + GetTrailingText(ex.ReportElementId),
                ex.Message);
        }

        private string GetMessage(InvalidMacrosConfigurationException ex)
        {
            return GetMessage(
                "The data analysis could not be completed because there is a configuration error in the Macros",
                ex.Message);
        }

        private string GetMessage(SampleTableColumnIndexOutOfRangeException ex)
        {
            return GetMessage(
                "The data analysis could not be completed because there is a configuration error in the sample table \"" +
                ex.SampleTableId + "\"",
                ex.Message);
        }

        private string GetMessage(InvalidLayoutException ex)
        {
            // The exception's contents are ignored and the text is always the same.
            return $"There are not enough measurements for the defined sample layout. Please update the sample layout to ensure that sample numbering is contiguous.";
        }
        
        private string GetMessage(CommonConfigurationException ex)
        {
            return ex.Message;
        }
        
        private string GetMessage(ReportImageSizeException ex)
        {
            // The id is always wrapped in quotes, so an empty ReportId still shows an empty pair
            // of quotes.
            return GetMessage(
                "The data analysis could not be completed because there is a configuration error in the \"" +
                ex.ReportId + "\" report element",
                ex.Message);
        }
        
        /// <summary>
        /// Appends the full stop the prefixes lack, then a blank line, then the details. For
        /// example, "A" and "B" give "A.", two newlines, then "B".
        /// </summary>
        private string GetMessage(string message, string details)
        {
            return message + "." + Environment.NewLine + Environment.NewLine + details;
        }

        /// <summary>
        /// The fourth constructor argument is fixed at false here, which is what sets this path
        /// apart from the transform-configuration branch.
        /// </summary>
        private SaamMessage CreateSaamMessage(string message, SaamMessageType type, string helpTopicId = null, bool shouldRaiseLogView = false, string propertyName = null)
        {
            return new SaamMessage(NotificationKind, message, type, false, true, "")
            {
                ShouldRaiseLogView = shouldRaiseLogView,
                HelpTopicId = helpTopicId,
                PropertyName = propertyName
            };
        }
        
        /// <summary>
        /// string.Format renders null as an empty string, so a null value adds no trailing text.
        /// Any other value uses its ToString form.
        /// </summary>
        private string GetTrailingText(object value)
        {
            return GetTrailingText(string.Format("{0}", value));
        }
        
        private string GetTrailingText(string trailingText)
        {
            // Prefixes one space, or returns "" for null or empty text, so optional fragments
            // never leave doubled spaces in the sentence.
            return !string.IsNullOrEmpty(trailingText) ? " " + trailingText : "";
        }
        
        #endregion
    }
}
