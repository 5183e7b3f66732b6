namespace MANTAENUMSLib
{
    /// <summary>
    /// Whether a well was flagged automatically (read by MATRIXDATALib.IStatusesBase). Taken from
    /// 230_MantaNetPla's COMenums.cs, whose other enums stand here already; values must match the COM enumeration.
    /// </summary>
    public enum AUTOFLAGSTATUS
    {
        AUTOFLAGSTATUS_YES,
        AUTOFLAGSTATUS_NO,
        AUTOFLAGSTATUS_NOTSPECIFIED
    }
}
