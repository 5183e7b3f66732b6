/*
 * Lists only analysis windows whose title starts with "Results:", under the title "Results".
 */
using NormeRex.PlugIns;

#nullable disable

namespace App.PackageSignatures;

internal class ResultsWindowTracker : AnalysisWindowTracker
{
  public ResultsWindowTracker(IDependencyContainer container)
    : base(container)
  {
  }

  public override string Title => "Results";

  protected override bool ShouldInclude(bool isProtocol)
  {
    return !isProtocol;
  }
}
