// Stand-in for the COM classes of the legacy instrument software's optional transform modules (BTRANSLib.TransformScanSum,
// ITRANSLib.TransformImportTableData, MTRANSLib.TransformGroupData): the modules are not installed here, so creating one
// fails as COM does for a class that is not registered (REGDB_E_CLASSNOTREG).
using System.Runtime.InteropServices;

namespace BTRANSLib
{
    public class TransformScanSum
    {
        public TransformScanSum()
        {
            throw new COMException("The BTrans.TransformScanSum class is not registered: the module is not installed.", unchecked((int)0x80040154));
        }
    }
}

namespace ITRANSLib
{
    public interface ITransformImportTableData
    {
    }

    public class TransformImportTableData : ITransformImportTableData
    {
        public TransformImportTableData()
        {
            throw new COMException("The ITrans.TransformImportTableData class is not registered: the module is not installed.", unchecked((int)0x80040154));
        }
    }
}

namespace MTRANSLib
{
    public class TransformGroupData
    {
        public TransformGroupData()
        {
            throw new COMException("The MTrans.TransformGroupData class is not registered: the module is not installed.", unchecked((int)0x80040154));
        }
    }
}
