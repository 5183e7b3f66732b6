namespace NormeRex.PlugIns.Interfaces.Desktop
{
    /// <summary>
    /// This interface represents plug-in interface for modern applications (e.g. WPF) that must run its own UI (UWP)
    /// Note that plug in DLL must tag itself with [STAThread] attribute that is done in inherited classes.
    /// </summary>
    /// <example>
    /// Please take a look at <see href="..">Sample Custom Report</see> in NormeRex SDK for details
    /// </example>
	public interface ICustomExportReportMTA
	{
		/// <summary>
		/// The actual method that is called.
		/// </summary>
		/// <param name="exportData">Export data that NormeRex Desktop passes to the plugin</param>
		/// <returns>Export results to be reported by NormeRex Desktop</returns>
		/// <remarks>
		/// Implementing inherited  <see cref="NormeRex.Desktop.PlugIns.Reporting.CustomExportReportMTA"></see> class  
		/// provides convenience methods to wrap main UI component of your reporting solution. 
		/// Please avoid showing forms in the main NormeRex Desktop thread as it may lead to deadlock conditions or unexpected side effect 
		/// with updating NormeRex Desktop UI from different threads.
		/// More import items to avoid:
		/// - do not pass form object in your method, 
		/// - do not pass any UI object as parameter as it may be tunneled via proxy and loose critical information about the UI for the modern UI to be presented,
		/// - do not use global variables to pass the data to the form,
		/// - do not rely on extension methods availability in the plugin assembly,
		/// - do not pass any object whose creation happened in a different thread (i.e. do not use WPF controls to pass the data, do not access any UWP objects that have thread affinity.
		/// As a good practice create POCO objects to wrap the data and pass the to you processing code.
		/// See sample code repository for examples.
		/// </remarks>
		ExportReportResults Export(IExportReportData exportData);
	}
}
