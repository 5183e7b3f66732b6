using System;

namespace QuavaRia
{
    public static class COMHelpers
    {
        /// <summary>
        /// Creates the COM object of the ProgID given (e.g. "MImports.ImportScript"); null when no class is registered
        /// under it (or the runtime has no COM registry to look it up in).
        /// </summary>
        public static object COMCreateObject(string progId)
        {
            Type type;
            try
            {
                type = Type.GetTypeFromProgID(progId, false);
            }
            catch (NotImplementedException)
            {
                type = null;
            }
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
