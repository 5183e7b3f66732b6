/*
 * Outcomes of an observation; Pass is zero, so an unset value defaults to Pass.
 */
namespace NormeRex.QualityControl.Reports
{
    public enum ObservationResultType
    {
        Pass = 0,
        Fail,
        Error
    }
}
