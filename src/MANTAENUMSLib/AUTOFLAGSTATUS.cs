namespace MANTAENUMSLib
{
    /// <summary>
    /// Whether a well was flagged automatically (read by MATRIXDATALib.IStatusesBase); the same enum as in
    /// unbuilt/MANTAENUMSLib/COMenums.cs, whose other enums stand here; values must match the COM enumeration.
    /// </summary>
    public enum AUTOFLAGSTATUS
    {
        AUTOFLAGSTATUS_YES,
        AUTOFLAGSTATUS_NO,
        AUTOFLAGSTATUS_NOTSPECIFIED
    }
}
