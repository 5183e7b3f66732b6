namespace QuavaRia
{
    /// <summary>
    /// Why an upload's raw data could not be used (0 is success), as Manta2Import reports it.
    /// </summary>
    public enum ResultCode
    {
        Success = 0,
        IncorrectMantaDaqForAssayCannotUse = 1,
        WrongElectrodeForAssay = 2,
        WrongNumberOfPlatesInRawDataFile = 3
    }
}
