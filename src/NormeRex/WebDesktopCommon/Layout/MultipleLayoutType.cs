/*
 * Declares four plain enum values, pairing thumbs or multiple with vertical or horizontal.
 */
namespace NormeRex.WebDesktopCommon.Layout
{
    public enum MultipleLayoutType
    {
        ThumbsVertical,
        ThumbsHorizontal,
        MultipleVertical,
        MultipleHorizontal
    }
}
