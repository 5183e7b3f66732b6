/*
 * Holds the outcome of one wizard run. A failure has IsSuccess false with null paths, while a
 * success copies the protocol path and launch flag from the wizard context and adds an optional
 * raw data path.
 */
using System;

namespace ImportWizard
{
  class WizardResult
  {
    private readonly Boolean isSuccess;
    private readonly String protocolFilePath;
    private readonly String rawDataFilePath;
    private readonly Boolean shouldLaunchProtocol;

    /// <summary>
    /// Leaves every field at its default: IsSuccess and ShouldLaunchProtocol are false, and both
    /// paths are null.
    /// </summary>
    private WizardResult() { }

    private WizardResult(string protocolFilePath, bool shouldLaunchProtocol, string rawDataFilePath)
    {
      isSuccess = true;
      this.protocolFilePath = protocolFilePath;
      this.shouldLaunchProtocol = shouldLaunchProtocol;
      this.rawDataFilePath = rawDataFilePath;
    }

    public static WizardResult FromContext(ProtocolWizardStep context)
    {
      return new WizardResult(
        context.ProtocolFilePath,
        context.ShouldLaunchProtocol,
        GetRawDataFilePath(context));
    }

    public static WizardResult CreateFailure()
    {
      return new WizardResult();
    }

    /// <summary>
    /// The path is set only when the context records an import method and the file selection is
    /// single. Otherwise, for example with several files, it is null.
    /// </summary>
    private static string GetRawDataFilePath(ProtocolWizardStep context)
    {
      return (context.ImportMethodUsed.HasValue && context.FileSelection.IsSingle
        ? context.FileSelection.GetFirstOrSingle().Path
        : null);
    }

    public bool IsSuccess
    {
      get { return isSuccess; }
    }

    public string ProtocolFilePath
    {
      get { return protocolFilePath; }
    }

    public string RawDataFilePath
    {
      get { return rawDataFilePath; }
    }

    public bool ShouldLaunchProtocol
    {
      get { return shouldLaunchProtocol; }
    }
  }
}
