namespace ImportWizard
{
    using System;
    using System.Linq;
    using System.Windows;
    using NormeRex;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Interfaces.Desktop;
    using NormeRex.ReportXmlConversion;

    // The conversions and casts that the export strategies, the export plug-in proxy and its
    // manager call by these names.

    /// <summary>
    /// A plain text as a rich text message.
    /// </summary>
    internal static class StringToRichTextMessageConverter
    {
        public static RichTextMessage ToRichText(string text) => text;
    }

    /// <summary>
    /// A rich text message as its plain text.
    /// </summary>
    internal static class RichTextMessageToTextConverter
    {
        public static string ToText(RichTextMessage message) => message;
    }

    /// <summary>
    /// An export configuration made for a preview of the export (not one the protocol keeps).
    /// </summary>
    internal class PreviewResultsExport : ResultsExport
    {
    }

    /// <summary>
    /// An export configuration as a preview one, null when it is one the protocol keeps.
    /// </summary>
    internal static class PreviewResultsExportCast
    {
        public static PreviewResultsExport AsPreviewResultsExport(ResultsExport configuration) => configuration as PreviewResultsExport;
    }

    /// <summary>
    /// A link's action as the opening of a help topic, null for other actions.
    /// </summary>
    internal static class TryCastToOpenHelpLinkActionCaster
    {
        public static OpenHelpLinkAction TryCast(LinkActionBase action) => action as OpenHelpLinkAction;
    }

    /// <summary>
    /// The program's active window (the owner of a help topic opened from a notification), null when none is.
    /// </summary>
    internal static class ActiveWindowHolder
    {
        public static Window ActiveWindow => Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive);
    }

    /// <summary>
    /// A plug-in as its settings interface, null when it has none.
    /// </summary>
    internal static class ExportReportSettingsCaster
    {
        public static IExportReportSettings AsExportReportSettings(object plugIn) => plugIn as IExportReportSettings;
    }

    /// <summary>
    /// The handle of the export plug-in interface, whose assembly's key a plug-in must be signed with.
    /// </summary>
    internal static class ExportReportPluginTypeHandle
    {
        public static RuntimeTypeHandle GetExportReportPluginTypeHandle() => typeof(IExportReportPlugin).TypeHandle;
    }
}
