/*
 * Builds an import result from an error message, with the import method fixed to EditForm.
 */
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods
{
    public class MisAccessViolationImportResult<T> : ImportResult<T>
    {
        public MisAccessViolationImportResult(string errorMessage)
            : base(errorMessage, ImportMethod.EditForm) { }
    }
}
