/*
 * Holds options for loading an assay package; its one flag, false until set, is a plain get/set
 * wrapper over a private field.
 */
namespace NormeRex.Desktop.Analysis.Helpers
{
    public class AssayPackageLoadParameters
    {
        private bool readConfigParametesOnly;

        public AssayPackageLoadParameters()
        {
        }

        public bool ReadConfigParametesOnly 
        { 
            get
            {
                return readConfigParametesOnly;
            }
            set
            {
                readConfigParametesOnly = value;
            }
        }

    }
}
