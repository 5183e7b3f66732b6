// Stand-in for the MantaImpersonation class that the legacy instrument software registers beside the MantaSecurity
// wrapper: it switches to the account that owns the software's shared assay data folder, whose credentials are
// kept in that software's own settings. That software is not installed here, so creating the class fails as COM does
// when a class is not registered (REGDB_E_CLASSNOTREG).
using System.Runtime.InteropServices;

namespace MantaSecurity
{
    public class MantaImpersonation
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public MantaImpersonation()
        {
            throw new COMException("The MantaSecurity.MantaImpersonation class is not registered: the legacy instrument software is not installed.", REGDB_E_CLASSNOTREG);
        }

        public void ImpersonationStartAssayData()
        {
            throw new COMException("The MantaSecurity.MantaImpersonation class is not registered.", REGDB_E_CLASSNOTREG);
        }

        public void ImpersonationEnd()
        {
            throw new COMException("The MantaSecurity.MantaImpersonation class is not registered.", REGDB_E_CLASSNOTREG);
        }
    }
}
