/*
 * Holds fixed pixel margins for placing a popup window and bundles them into one shared
 * PopupWindowOffset instance.
 */
namespace NormeRex.Desktop
{
    public static class MAAPopupWindowConstants
    {
        /// <summary>
        /// 弹出窗体距离左边的距离
        /// </summary>
        public const int WindowLeftPadding = 8;

        /// <summary>
        /// 弹出窗体距离顶部的距离
        /// </summary>
        public const int WindowTopPadding = 28;


        /// <summary>
        /// These private sizes are read only to fill DefaultPopupWindowOffset.
        /// </summary>
        private const int DefaultSpaceAndPlaceNormalWidthSize = 16; 
        private const int DefaultSpaceAndPlaceNormalHeightSize = 36;
        private const int DefaultSpaceAndPlaceMaximizedHeightSize = 20;

        /// <summary>
        /// Arguments are passed by name, so their order here can differ from the constructor's
        /// parameter order without changing which value lands in which field.
        /// </summary>
        public static readonly PopupWindowOffset DefaultPopupWindowOffset = new PopupWindowOffset(
            left: WindowLeftPadding
            , top: WindowTopPadding
            , normalWidth: DefaultSpaceAndPlaceNormalWidthSize
            , maximizedHeight: DefaultSpaceAndPlaceMaximizedHeightSize
            , normalHeight:DefaultSpaceAndPlaceNormalHeightSize);
    }
}
