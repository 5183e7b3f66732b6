/*
 * Carries a settable container number for report code.
 */
namespace NormeRex.Data.Roslyn {
    public interface IReportWrapper {
        int ContainerNum { get; set; }
    }
}
