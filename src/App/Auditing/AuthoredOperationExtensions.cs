/*
 * Translates an authored operation into the security operation that governs authorship of results
 * for saving, exporting or printing.
 */
using System;

namespace App.Auditing
{
    using AuthoredOperation = NormeRex.PlugIns.Signatures.AuthoredOperation;
    using Operation = NormeRex.Desktop.Security.Operation;
    using Operations = NormeRex.Desktop.Security.Operations;

    internal static class AuthoredOperationExtensions
    {
        public static Operation ToSecurityOperation(this AuthoredOperation operation)
        {
            switch (operation)
            {
                case AuthoredOperation.Save:
                // a calculation's results are saved as their first version (CalculationRunner)
                case AuthoredOperation.Calculate:
                    return Operations.ResultsAuthorshipForSaving;

                case AuthoredOperation.Export:
                    return Operations.ResultsAuthorshipForExporting;

                case AuthoredOperation.Print:
                    return Operations.ResultsAuthorshipForPrinting;
            }

            // Any other value, including an undefined enum value cast from an integer, falls out
            // of the switch and is rejected rather than given a default permission.
            throw new NotSupportedException("The operation is not supported.");
        }
    }
}
