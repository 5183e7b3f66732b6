namespace MHLDLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Reading types of the COM type library, numbered as MANTAENUMSLib.READINGTYPE; values must not
    /// be renumbered.
    /// </summary>
    [TypeIdentifier]
    public enum MCVENDLib_MCREADINGS_READINGTYPE : int
    {
        READINGTYPE_ENDPOINT = 0,
        READINGTYPE_KINETIC = 1,
        READINGTYPE_SPECTRUM = 3,
    }
}
