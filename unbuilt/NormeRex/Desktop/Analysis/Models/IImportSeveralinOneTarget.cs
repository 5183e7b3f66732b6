/*
 * An import target that also exposes an ImportOneObject instance.
 */
using NormeRex.Desktop.Analysis.Models.Sections;

namespace NormeRex.Desktop.Analysis.Models
{
    public interface IImportSeveralinOneTarget : IImportTarget
    {
        ImportOneObject ImportOneObject { get; }
    }
}
