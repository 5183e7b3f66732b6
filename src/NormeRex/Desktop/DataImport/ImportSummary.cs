/*
 * Immutable outcome flag: whether an import succeeded, fixed at construction.
 */
namespace NormeRex.Desktop.DataImport
{
	public class ImportSummary
    {
        private readonly bool isSuccess;

        public ImportSummary(bool isSuccess)
        {
            this.isSuccess = isSuccess;
        }

        public bool IsSuccess => isSuccess;
    }
}
