// Stand-in for the MantaPaths class of the legacy instrument software's COM library (MADMINLib), which
// is not served. That software is not installed here, so creating the class fails as COM does when a
// class is not registered (REGDB_E_CLASSNOTREG).
using System.Runtime.InteropServices;

namespace MADMINLib
{
    public class MantaPaths
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public MantaPaths()
        {
            throw new COMException("The MAdmin.MantaPaths class is not registered: the legacy instrument software is not installed.", REGDB_E_CLASSNOTREG);
        }

        public string IScriptsDir
        {
            get { throw new COMException("The MAdmin.MantaPaths class is not registered.", REGDB_E_CLASSNOTREG); }
        }

        public string ParentDataDirForAllUsers
        {
            get { throw new COMException("The MAdmin.MantaPaths class is not registered.", REGDB_E_CLASSNOTREG); }
        }

        public string InstalledDir
        {
            get { throw new COMException("The MAdmin.MantaPaths class is not registered.", REGDB_E_CLASSNOTREG); }
        }

        public string MRunResExe
        {
            get { throw new COMException("The MAdmin.MantaPaths class is not registered.", REGDB_E_CLASSNOTREG); }
        }

        public string TempDir
        {
            get { throw new COMException("The MAdmin.MantaPaths class is not registered.", REGDB_E_CLASSNOTREG); }
        }
    }
}
