/*
 * Applies the Aspose license file once; a static flag makes later calls return early.
 */
using Aspose.Cells;

namespace NormeRex.Data.Cells
{
    public static class AsposeLicence
    {
        static bool Set;

        public static void SetCellsLicense()
        {
            if (Set)
                return;

            // The Aspose Cells license.
            new License().SetLicense("Aspose.Total.lic");
            // Set after loading succeeds, so a failed load is retried next call.
            Set = true;
        }
    }
}
