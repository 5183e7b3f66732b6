/*
 * Holds the protocol file path a user picks and exposes whether launching is allowed. The
 * constructor registers three validation rules on ProtocolFilePath through the base class: the
 * path is non-empty, it ends in .assay-protocol, and the file exists. Setting the path resets
 * ErrorMessage and notifies listeners of both the path and CanLaunch, which is derived from the
 * base HasErrors.
 */
using GalaSoft.MvvmLight;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Validation;
using System.IO;
using System.Text.RegularExpressions;

namespace NormeRex.Desktop.QuickProtocolEditor.ViewModels
{
  public class ProtocolSelectionViewModel : DataValidationViewModel
  {
    private string protocolFilePath;
    private string errorMessage;

    public ProtocolSelectionViewModel(IDependencyContainer container)
      : base(container)
    {
      this.AddRules();
    }

    #region Properties

    public string ProtocolFilePath
    {
      get { return this.protocolFilePath; }
      set
      {
        this.protocolFilePath = value;
        // Every new path replaces any earlier message with Conversions.StringHolder.Text.
        this.ErrorMessage = Conversions.StringHolder.Text;
        this.RaisePropertyChanged(nameof(this.ProtocolFilePath));
        // CanLaunch has no setter, so its change is announced here.
        this.RaisePropertyChanged(nameof(this.CanLaunch));
      }
    }

    public bool IsErrorMessageVisible
    {
      // Visible only while errorMessage is non-null and non-empty.
      get { return !string.IsNullOrEmpty(errorMessage); }
    }

    public string ErrorMessage
    {
      get { return this.errorMessage; }
      set
      {
        this.errorMessage = value;
        this.RaisePropertyChanged(nameof(ErrorMessage));
        this.RaisePropertyChanged(nameof(IsErrorMessageVisible));
      }
    }

    public bool CanLaunch
    {
      get { return !this.HasErrors; }
    }

    #endregion

    #region Validation Methods

    private void AddRules()
    {
      // Protocol file path cannot be an empty string
      this.AddRule(() => this.ProtocolFilePath, new ValidationRule(
        () => (!string.IsNullOrEmpty(this.ProtocolFilePath)),
          () => "* Please select a protocol to launch NormeRex Quick Protocol Editor application with."),
        new ValidationRule(() => (Regex.Match(this.ProtocolFilePath, @"^(.)+\.assay-protocol+$").Success),
          () => "* The protocol filename must use an .assay-protocol file extension."),
        new ValidationRule(() => File.Exists(this.ProtocolFilePath),
          () => "* Please select a valid protocol to launch NormeRex Quick Protocol Editor application with."));
    }

    #endregion
  }
}
