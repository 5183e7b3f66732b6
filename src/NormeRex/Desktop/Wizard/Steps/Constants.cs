/*
 * Holds shared description strings for two of the wizard's auto-import options.
 */
using System.Windows;

using NormeRex.Data.Cells;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.Notifications;
using NormeRex.Types;

namespace NormeRex.Desktop.Wizard.Steps {
public static class Constants
{
  /// <summary>
  /// Description text for the option that sets the protocol to import this data automatically in
  /// later runs.
  /// </summary>
  public const string NonMeasurementsAutoImportDescription = "Configure protocol to automatically import this data in future runs";
  /// <summary>
  /// Description text for the option that launches the protocol when folder polling detects a new
  /// measurement file.
  /// </summary>
  public const string FolderPollAutoImportDescription = "Automatically launch this protocol when a new measurement file is detected (via Folder Poll)";
}
}
