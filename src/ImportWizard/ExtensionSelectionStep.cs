using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace ImportWizard
{
  /// <summary>
  /// Wizard step for choosing the file extension of the exported file.
  /// </summary>
  internal class ExtensionSelectionStep : ExportStepBase
  {
    private string selectedExtension;

    /// <summary>
    /// Initializes a new instance of the <see cref="ExtensionSelectionStep"/> class.
    /// </summary>
    /// <param name="container">The <see cref="IDependencyContainer">container</see> to use.</param>
    public ExtensionSelectionStep(IDependencyContainer container)
      : base(container)
    {
      // This step allows only Back and Next; it cannot cancel or finish the export.
      this.IsBackButtonAvailable = true;
      this.IsNextButtonAvailable = true;
      this.IsCancelButtonAvailable = false;
      this.IsFinishButtonAvailable = false;

      // Later steps write to XsltOptions without a null check, so it must exist before Initialize
      // reads it and before DoMoveNext assigns the extension.
      if (exportContext.Configuration.XsltOptions == null)
        exportContext.Configuration.XsltOptions = new ResultsExportXsltOptions();

      this.Initialize();
    }

    /// <summary>
    /// Gets the extension list.
    /// </summary>
    /// <value>The extension list.</value>
    public List<string> ExtensionList { get; private set; }

    /// <summary>
    /// Gets or sets the selected extension.
    /// </summary>
    /// <value>The selected extension.</value>
    public string SelectedExtension
    {
      get => selectedExtension;
      set
      {
        selectedExtension = value;
        RaisePropertyChanged(() => this.SelectedExtension);
      }
    }

    /// <summary>
    /// Initializes the extension list and the selected extension.
    /// </summary>
    private void Initialize()
    {
      this.ExtensionList = new List<string> { ".xml", ".txt", ".csv", ".html" };
      this.SelectedExtension = ".txt";

      string extension = exportContext.Configuration?.XsltOptions?.XsltExtention;
      // With no configured extension the ".txt" default stays selected.
      if (string.IsNullOrEmpty(extension))
        return;

      // A configured extension missing from the defaults is appended so the bound list can show it
      // as the selection; the Contains check keeps it from appearing twice.
      if (!this.ExtensionList.Contains(exportContext.Configuration.XsltOptions.XsltExtention))
        this.ExtensionList.Add(exportContext.Configuration.XsltOptions.XsltExtention);

      this.SelectedExtension = exportContext.Configuration.XsltOptions.XsltExtention;
    }

    /// <summary>
    /// Moves to Next Page.
    /// </summary>
    protected override void DoMoveNext()
    {
      // The selection may be cleared through the binding, so an empty value shows a message and
      // the wizard stays on this step.
      if (string.IsNullOrEmpty(this.SelectedExtension))
      {
        MessageBoxManager.Show(
          "Please specify the file extension.", null, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None, null);
      }
      else
      {
        // The choice is stored only on leaving the step; going back never writes it.
        exportContext.Configuration.XsltOptions.XsltExtention = this.SelectedExtension;
        this.RaiseNavigatingTo(new XsltExportStep(this.Container));
      }
    }
  }
}
