/*
 * A page step that hands the resolved launcher view model out as its Nivo content and keeps a
 * column width in the user's Explorer settings, read afresh on every get.
 */
using System.Windows;
using NormeRex.Desktop.Nivo.Launcher.ViewModels;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;

namespace NormeRex.Desktop.Explorer.ViewModels;

public class NivoStepViewModel : PageStepViewModel
{
  private readonly Nivo.Launcher.ViewModels.MainWindowViewModel _configuration;
  private const string ColumnWidthKey = "NivoColumnWidth";
  /// <summary>
  /// Used when no width has been saved yet.
  /// </summary>
  private const int DefaultColumnWidth = 320;

  public NivoStepViewModel(IDependencyContainer container)
    : base(container)
  {
    this._configuration = container.Resolve<Nivo.Launcher.ViewModels.MainWindowViewModel>();
  }

  private IPrimitiveStorage PrimitiveStorage => this.Container.Resolve<IPrimitiveStorage>();

  private IPrimitiveLocation UserSettings => this.PrimitiveStorage.User.MAD.Explorer;

  public Nivo.Launcher.ViewModels.MainWindowViewModel Configuration => this._configuration;

  public override object Nivo => this.Configuration;

  public GridLength ColumnWidth
  {
    get => new GridLength(this.UserSettings.GetInt(ColumnWidthKey, DefaultColumnWidth));
    set
    {
      // Star and Auto lengths are not stored; only pixel values are, truncated to int, so 250.7 is
      // saved as 250.
      if (!value.IsAbsolute)
        return;
      this.UserSettings.SetInt(ColumnWidthKey, (int) value.Value);
    }
  }
}
