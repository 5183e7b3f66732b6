/*
 * Failure categories carried by InvalidRackException and InvalidLayoutException, which map them to
 * user-facing text; the validators in RackLayoutExtensions pick one when they throw.
 */
namespace NormeRex.Desktop.RackLayoutEditor
{
    public enum InvalidRackExceptionConstruction
    {
        NullDynamicSection,
        WrongSampleType,
        VialsCountLessThanZero,
        ZeroGroupNumber,
        GroupsNotContiguous
    }

    public enum InvalidLayoutExceptionConstruction
    {
        NullDimension,
        NullSampleTypes,
        NullGroupSequence,
        NullGroupSequenceItems,
        NullGroupSequenceTypeItems,
        DifferentLengthItemsAndTypeItems
    }
}
