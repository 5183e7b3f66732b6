/*
 * Lists the running analysis application's windows as recent-list items, re-reading them once per
 * second from a dispatcher timer started in the constructor. Each window title is parsed into a
 * name and a protocol-or-results kind, and the subclass's ShouldInclude decides which kind is
 * kept. An item's id is the process id as text, which LaunchItem parses back to find that process
 * and bring its window to the front maximized. The timer keeps running until Dispose or the
 * finalizer unhooks and stops it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Desktop.Native;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Configuration;

#nullable disable

namespace App.PackageSignatures;

internal abstract class AnalysisWindowTracker :
  RecentListViewModelBase,
  IDisposable
{
  private readonly System.Windows.Threading.DispatcherTimer _refreshTimer;
  /// <summary>
  /// File name without extension, because GetProcessesByName matches process names that carry no
  /// ".exe".
  /// </summary>
  private readonly string _analysisProcessName;

  protected AnalysisWindowTracker(
    IDependencyContainer container)
    : base(container)
  {
    this._analysisProcessName = Path.GetFileNameWithoutExtension(this.Locations.AnalysisAppPath);
    this._refreshTimer = new System.Windows.Threading.DispatcherTimer();
    // Running windows are re-listed every second, so newly opened or closed analysis windows
    // appear within about that delay.
    this._refreshTimer.Interval = TimeSpan.FromSeconds(1.0);
    this._refreshTimer.Tick += new EventHandler(this.OnRefreshTimerTick);
    this._refreshTimer.Start();
  }

  private string AnalysisProcessName => this._analysisProcessName;

  private INormeRexDesktopLocations Locations
  {
    get => this.Container.Resolve<INormeRexDesktopLocations>();
  }

  public override string Title => null;

  private void OnRefreshTimerTick(
    object sender,
    EventArgs e)
  {
    this.RefreshItems();
  }

  /// <summary>
  /// An id that is not a number, or whose process has since exited, is silently ignored.
  /// </summary>
  protected override void LaunchItem(string id)
  {
    int processId;
    if (!int.TryParse(id, out processId))
      return;
    Process process = Process.GetProcessesByName(this.AnalysisProcessName).FirstOrDefault<Process>(candidate => candidate.Id == processId);
    if (process == null)
      return;
    // A minimized window is restored first, then maximized and brought to the foreground.
    if (Windows.IsIconic(process.MainWindowHandle) != 0)
    {
      Windows.ShowWindow(process.MainWindowHandle, ShowWindowOption.SW_RESTORE);
    }
    Windows.ShowWindow(process.MainWindowHandle, ShowWindowOption.SW_SHOWMAXIMIZED);
    Windows.SetForegroundWindow(process.MainWindowHandle);
  }

  /// <summary>
  /// Windows whose title does not match or whose kind is excluded become null and are dropped; the
  /// rest are sorted by display name.
  /// </summary>
  protected override IEnumerable<RecentListItem> LoadItems()
  {
    return Process.GetProcessesByName(this.AnalysisProcessName).Select<Process, RecentListItem>(
      process => this.CreateItem(process))
      .Where<RecentListItem>(item => item != null)
      .OrderBy<RecentListItem, string>(item => item.DisplayName);
  }

  private RecentListItem CreateItem(Process process)
  {
    // Only titles like "Protocol: X - NormeRex Analysis" or "Results: X - NormeRex Analysis"
    // match; a trailing " *" before the suffix is left out of the name.
    Match match = Regex.Match(process.MainWindowTitle, "^((?<p>Protocol:)|(?<r>Results:)) (?<name>[\\w\\W]+?)(?:\\s\\*)? \\- NormeRex Analysis\\s*$");
    if (!match.Success)
      return null;
    // When the Protocol alternative did not match, the Results one did, so false means a results
    // window.
    bool isProtocol = match.Groups["p"].Success;
    return !this.ShouldInclude(isProtocol) ? null : new RecentListItem($"{process.Id}", match.Groups["name"].Value, StringHolder.Value);
  }

  protected abstract bool ShouldInclude(bool isProtocol);

  /// <summary>
  /// Removing the Tick handler as well as stopping keeps the timer from calling back into this
  /// instance.
  /// </summary>
  private void StopRefreshTimer()
  {
    this._refreshTimer.Tick -= new EventHandler(this.OnRefreshTimerTick);
    this._refreshTimer.Stop();
  }

  ~AnalysisWindowTracker()
  {
    this.StopRefreshTimer();
  }

  public void Dispose()
  {
    this.StopRefreshTimer();
    // Dispose has already stopped the timer, so the finalizer is not needed.
    GC.SuppressFinalize(this);
  }
}
