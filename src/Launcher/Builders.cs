/*
 * Runs a one-shot backup of configuration data from the command line. Main registers the
 * Syncfusion license, turns the arguments into LaunchOptions, resolves ConfigurationBackupService
 * from a DesktopContainer and calls Run. Run stores the options, then exports the configuration,
 * hands the export stream to IConfigurationBackup and checks that the resulting file exists. Any
 * exception is logged and shown in a message box. Success asks whether to open Explorer at the
 * file. The silent switch suppresses both dialogs but never the logging.
 */
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.Security.Files;
using Syncfusion.Licensing;
using System;
using System.Windows;


namespace Launcher
{
	#region Classes
	
	internal static class BuildInfo
	{
		/// <summary>The date of the build.</summary>
		public static readonly System.DateTime BuildDate = new System.DateTime(2024,6,27);
	}
	/// <summary>
	/// The constructor discards its string, so nothing passed to this attribute can be read back
	/// through reflection.
	/// </summary>
	internal class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
			: base()
		{
		}
		}
	internal class DesktopContainer : NormeRexDesktopContainer
	{
		public DesktopContainer()
			: base()
		{
			// Runs inside the constructor, so the security types are registered before Startup
			// resolves anything from this container.
			SecurityContainerExtensions.RegisterSecurityTypes(this);
		}
	}
	internal class LaunchOptions
	{
    /// <summary>The Silent.</summary>
    private bool silent;
		/// <summary>Gets or sets the value of Silent.</summary>
    public bool Silent
    {
      get { return silent; }
      set { silent = value; }
    }
		
		public LaunchOptions()
		{
		}
    
	}
	/// <summary>
	/// Arguments that do not match are ignored, and repeating the switch changes nothing. An empty
	/// array yields options with Silent false.
	/// </summary>
	internal static class LaunchArgumentParser
	{
		/// <summary>The switch that suppresses all message boxes.</summary>
    private const string SilentSwitch = ("/silent");
		/// <summary>Creates LaunchOptions from the command line arguments.</summary>
    /// <returns>The output.</returns>
    public static LaunchOptions ParseLaunchOptions(string[] arguments)
    {
      LaunchOptions options = new LaunchOptions();
      AddArguments(options,arguments);
      return options;
    }

    private static void AddArguments(LaunchOptions options,string[] arguments)
    {
      foreach (string argument in arguments)
      {
        AddArgument(options,argument);
      }
    }

    private static void AddArgument(LaunchOptions options,string argument)
    {
      // Exact, case-sensitive comparison: "/Silent" or "-silent" leave Silent unset.
      if(argument == SilentSwitch)
      {
        options.Silent = true;
      }
    }

	}
	internal class Startup
	{
    /// <summary>
    /// Created once, when the type initializes, before Main's body runs.
    /// </summary>
    private static readonly IDependencyContainer container = new DesktopContainer();
    private static IDependencyContainer Container
    {
      get { return container; }
    }
    /// <summary>
    /// WPF UI calls such as MessageBox.Show need a single-threaded apartment thread.
    /// </summary>
    [System.STAThread]
    private static void Main(string[] arguments)
    {
      // Registered first, ahead of argument parsing and service resolution.
      Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
			var parameters = LaunchArgumentParser.ParseLaunchOptions(arguments);
      Container.Resolve<ConfigurationBackupService>().Run(parameters);
    }
    
	}
	internal class ConfigurationBackupService
	{
    private const string caption = "NormeRex Backup";
		/// <summary>The Exporter.</summary>
    private readonly ConfigurationExporter exporter;
		/// <summary>The Backup.</summary>
    private readonly IConfigurationBackup backup;
		/// <summary>The Log.</summary>
    private readonly ILog log;
		/// <summary>The Input.</summary>
    private LaunchOptions parameters;
		
    public ConfigurationBackupService(ConfigurationExporter exporter,IConfigurationBackup backup,ILog log)
    {
      this.exporter = exporter ?? throw new System.ArgumentNullException("exporter");
      this.backup = backup ?? throw new System.ArgumentNullException("backup");
      this.log = log ?? throw new System.ArgumentNullException("log");
    }
    /// <summary>The Exporter.</summary>
    private ConfigurationExporter Exporter
    {
      get { return exporter; }
    }
    /// <summary>The Backup.</summary>
    private IConfigurationBackup Backup
    {
      get { return backup; }
    }
    /// <summary>The Log.</summary>
    private ILog Log
    {
      get { return log; }
    }
    /// <summary>The Input.</summary>
    private LaunchOptions Parameters
    {
      get { return parameters; }
      set { parameters = value; }
    }
    
    public void Run(LaunchOptions parameters)
    {
      // The null check sits outside the try, so a null argument propagates to the caller instead
      // of reaching ShowError. Parameters must be set before the try because ShowError and
      // ShowFinished read Silent.
      Parameters = parameters ?? throw new System.ArgumentNullException("parameters");
      try {
				CreateBackup();
      } catch(System.Exception exception) {
				ShowError(exception);
      }
    }

    private void CreateBackup()
    {
      Log.Debug("Creating ES backup.", ErrorSlot.LastError);
      NormeRex.PlugIns.IO.IFile backup = CreateAndCompressExport();
      // A null or missing file is treated as a failure; the thrown message reaches the user
      // through Run's catch and ShowError.
      if (backup == null || !backup.Exists()) {
        throw new System.Exception("There are no configuration files to backup.");
      }
      // The file object is formatted through its ToString, which is not necessarily the same as
      // Path.
      Log.Debug(string.Format("The backup was created and saved to {0}.", backup), ErrorSlot.LastError);
      ShowFinished(backup.Path);
    }

    private NormeRex.PlugIns.IO.IFile CreateAndCompressExport()
    {
      // The export is disposed as soon as Backup.Create returns, so Create must finish reading it
      // before returning.
      using (var export = Exporter.Export())
      {
        return Backup.Create(export);
      }
    }

    private void ShowError(System.Exception exception)
    {
      // Logging happens before the Silent check, so failures are recorded in silent mode too.
      Log.Error("Failed to create backup.", exception);
      if (Parameters.Silent) {
        return;
      }
      System.Windows.MessageBoxResult result = System.Windows.MessageBox.Show("Failed to create the backup.\n" +exception.Message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation); ;
    }

    private void ShowFinished(string path)
    {
      if (Parameters.Silent) {
        return;
      }
      // Only a Yes answer opens Explorer; No or closing the box ends the run.
      if (System.Windows.MessageBox.Show(TextConcatenator.Concat3("Data was successfully archived to '", path, "'.\n\nOpen containing folder with file?"),caption,System.Windows.MessageBoxButton.YesNo,System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes) {
        OpenContainingFolder(path);
      }
    }

    private static void OpenContainingFolder(string path)
    {
      // The quotes keep a path containing spaces intact; /select opens the parent folder with the
      // file highlighted.
      System.Diagnostics.Process process = System.Diagnostics.Process.Start("explorer.exe", TextConcatenator.Concat3("/select, \"", path, "\""));
    }

	}
		internal sealed class TextConcatenator
		{ 
      /// <summary>Joins three strings.</summary>
      /// <param name="first">The first string.</param>
      /// <returns>The computed value.</returns>
			public static string Concat3(string first, string a, string b)
			{ 
				// Joins in argument order, e.g. Concat3("a", "b", "c") gives "abc"; C# string
				// concatenation treats a null operand as empty.
				return (first +a +b);
			}
		}
		internal sealed class ErrorSlot
		{ 
			
			/// <summary>The exception passed along with debug messages.</summary>
			public static System.Exception LastError;
		}
	
	#endregion
}
