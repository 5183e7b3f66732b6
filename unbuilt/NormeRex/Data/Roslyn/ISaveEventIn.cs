/*
 * Report inputs plus the path being saved to.
 */
namespace NormeRex.Data.Roslyn {
    public interface ISaveEventIn : IReportIn {
        string SaveFilePath { get; }
    }
}
