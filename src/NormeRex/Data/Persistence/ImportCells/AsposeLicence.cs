using Aspose.Cells;

namespace NormeRex.Data.Persistence.ImportCells
{
    /// <summary>
    /// Provides functionality for setting Aspose licences. 
    /// </summary>
    public class AsposeLicence
    {
        #region Private Fields

        /// <summary>
        /// The static flag means the licence file is read once per application domain; it is not
        /// synchronised, so concurrent first calls can each load it.
        /// </summary>
        private static bool cellsLicenseSet;

        #endregion

        /// <summary>
        /// Applies the Aspose Total .NET licence to the current domain.
        /// </summary>
        public static void SetCellsLicense()
        {
            if (!cellsLicenseSet)
            {
                // Assign license:
                License license = new License();
                // The licence file name is relative, so where it is found depends on how Aspose
                // resolves it; if this throws, the flag stays false and the next call tries again.
                license.SetLicense("Aspose.Total.lic");

                cellsLicenseSet = true;
            }
        }
    }
}
