/*
 * Lists only analysis windows whose title starts with "Protocol:", under the title "Protocols".
 */
using NormeRex.PlugIns;

#nullable disable

namespace App.PackageSignatures;

internal class ProtocolWindowTracker : AnalysisWindowTracker
{
  public ProtocolWindowTracker(IDependencyContainer container)
    : base(container)
  {
  }

  public override string Title => "Protocols";

  protected override bool ShouldInclude(bool isProtocol)
  {
    return isProtocol;
  }
}
