namespace NormeRex.Security.Data.Interfaces
{
    /// <summary> A log record that can be written out as XML or CSV. </summary>
    public interface IExportableLogRecord : ILogRecord, IExportable
    {
    }
}
