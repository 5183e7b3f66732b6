/*
 * Pairs a logging level with the text shown for it; both are fixed at construction, and ToString
 * returns the text so a list without a template still shows the description.
 */
using GalaSoft.MvvmLight;

namespace NormeRex.Desktop.Explorer.ViewModels;

public class LogLevelViewModel : ViewModelBase
{
  private readonly string _description;
  private readonly NormeRex.PlugIns.Logging.LogLevel _level;

  public LogLevelViewModel(NormeRex.PlugIns.Logging.LogLevel level, string description)
  {
    this._level = level;
    this._description = description;
  }

  public string Description => this._description;

  public NormeRex.PlugIns.Logging.LogLevel Level => this._level;

  public override string ToString() => this.Description;
}
