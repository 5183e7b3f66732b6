using NormeRex.Desktop.Controls.CommandLine;

namespace App
{
    /// <summary>
    /// The template shown for an item that is no parameter editor (set from XAML; none by default).
    /// </summary>
    internal sealed class DataTemplateHolder
    {
        internal static System.Windows.DataTemplate PageTemplate;
    }

    internal sealed class ProtocolEditorCast
    {
        internal static ProtocolParameterEditor AsProtocolEditor(object value)
        {
            return value as ProtocolParameterEditor;
        }
    }

    internal sealed class ImportRawEditorCast
    {
        internal static ImportRawParameterEditor AsImportRawEditor(object value)
        {
            return value as ImportRawParameterEditor;
        }
    }

    internal sealed class ImportSampleIdsParameterEditorCast
    {
        internal static ImportSampleIdsParameterEditor AsImportSampleIdsParameterEditor(object value)
        {
            return value as ImportSampleIdsParameterEditor;
        }
    }

    internal sealed class ImportContainersIdsParameterEditorCast
    {
        internal static ImportContainersIdsParameterEditor AsImportContainersIdsParameterEditor(object value)
        {
            return value as ImportContainersIdsParameterEditor;
        }
    }

    internal sealed class ImportFieldEditorCast
    {
        internal static ImportFieldParameterEditor AsImportFieldEditor(object value)
        {
            return value as ImportFieldParameterEditor;
        }
    }

    internal sealed class ImportTweaksEditorCast
    {
        internal static ImportTweaksParameterEditor AsImportTweaksEditor(object value)
        {
            return value as ImportTweaksParameterEditor;
        }
    }

    internal sealed class TabIndexEditorCast
    {
        internal static TabIndexParameterEditor AsTabIndexEditor(object value)
        {
            return value as TabIndexParameterEditor;
        }
    }

    internal sealed class CalculateEditorCast
    {
        internal static CalculateParameterEditor AsCalculateEditor(object value)
        {
            return value as CalculateParameterEditor;
        }
    }

    internal sealed class ExportParameterEditorCast
    {
        internal static ExportParameterEditor AsExportParameterEditor(object value)
        {
            return value as ExportParameterEditor;
        }
    }

    internal sealed class PrintParameterEditorCast
    {
        internal static PrintParameterEditor AsPrintParameterEditor(object value)
        {
            return value as PrintParameterEditor;
        }
    }

    internal sealed class AutoLogInParameterEditorCast
    {
        internal static AutoLogInParameterEditor AsAutoLogInParameterEditor(object value)
        {
            return value as AutoLogInParameterEditor;
        }
    }

    internal sealed class NoWindowEditorCast
    {
        internal static NoWindowParameterEditor AsNoWindowEditor(object value)
        {
            return value as NoWindowParameterEditor;
        }
    }

    internal sealed class ExitEditorCast
    {
        internal static ExitParameterEditor AsExitEditor(object value)
        {
            return value as ExitParameterEditor;
        }
    }
}
