/*
 * Pairs a protocol content folder with a transactional quality-control gateway that wraps the
 * supplied settings. Scripts edit QC through QCSettings, and no change reaches the underlying
 * settings until Commit is called.
 */
using System;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.PlugIns.Scripts
{
  public class QCProtocol : IQCProtocol
  {
    readonly TransactionQualityControlGateway transactionQualityControlGateway;
    readonly string _protocolFolderPath;

    public QCProtocol(string contentFolder, IProtocolQCGateway qcSettings)
    {
      _protocolFolderPath = contentFolder;
      // The folder is already stored by this point, but a null gateway still aborts construction.
      if (qcSettings == null)
        throw new ArgumentNullException(nameof(qcSettings));
      transactionQualityControlGateway = new TransactionQualityControlGateway(qcSettings);
    }

    TransactionQualityControlGateway TransactionQualityControlGateway => transactionQualityControlGateway;
    public string ContentFolder => _protocolFolderPath;
    public IScriptQCGateway QCSettings => TransactionQualityControlGateway;

    public void Commit()
    {
      TransactionQualityControlGateway.Commit();
    }
  }
}
