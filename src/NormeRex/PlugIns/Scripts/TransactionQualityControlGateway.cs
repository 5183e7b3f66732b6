/*
 * Buffers quality-control edits from a script and forwards them to the protocol gateway only on
 * Commit. The constructor snapshots the existing QC, and Exists and Get read that local copy. Set
 * and Remove change the copy and record which of them ran last. Commit replays only that last
 * call, so a Set followed by a Remove commits a single Remove.
 */
using System;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
  public class TransactionQualityControlGateway : MarshalByRefObject, IScriptQCGateway
  {
    private readonly IProtocolQCGateway protocolQCGateway;
    private enum GatewayCall { None, SetQualityControl, RemoveQualityControl }
    private bool _includeToReport;
    private Data.Xml.QualityControl _qualityControl;
    private GatewayCall _latestCall;

    public TransactionQualityControlGateway(IProtocolQCGateway protocolQCGateway)
    {
      if (protocolQCGateway == null)
      {
        throw new ArgumentNullException(nameof(protocolQCGateway));
      }

      this.protocolQCGateway = protocolQCGateway;
      var exists = ProtocolQCGateway.Exists();
      QualityControl = exists ? ProtocolQCGateway.Get() : null;
    }

    private IProtocolQCGateway ProtocolQCGateway => protocolQCGateway;
    private bool IncludeToReport { get => _includeToReport; set => _includeToReport = value; }

    private Data.Xml.QualityControl QualityControl { get => _qualityControl; set => _qualityControl = value; }
    private GatewayCall LatestCall { get => _latestCall; set => _latestCall = value; }

    public bool Exists()
    {
      return QualityControl != null;
    }

    public Data.Xml.QualityControl Get()
    {
      return QualityControl;
    }

    public void Set(Data.Xml.QualityControl qualityControl, bool includeToReport = false)
    {
      QualityControl = qualityControl;
      // The report flag is sticky: once any Set passes true, later Sets that pass false still
      // commit with true.
      if (includeToReport)
        IncludeToReport = true;
      LatestCall = GatewayCall.SetQualityControl;
    }

    public void Remove()
    {
      QualityControl = null;
      LatestCall = GatewayCall.RemoveQualityControl;
    }

    public void Commit()
    {
      // If neither Set nor Remove has been called since construction, LatestCall is None and
      // Commit writes nothing.
      switch (LatestCall)
      {
        case GatewayCall.SetQualityControl:
          ProtocolQCGateway.Set(QualityControl, IncludeToReport);
          break;
        case GatewayCall.RemoveQualityControl:
          ProtocolQCGateway.Remove();
          break;
      }
    }
  }
}
