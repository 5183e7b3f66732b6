/*
 * Defines immutable window offset values and one shared default instance built from private and
 * public constants. PopupWindowOffset only stores what its constructor receives and exposes it
 * through read-only properties.
 */
namespace NormeRex.Common.Desktop.WindowsSpaceAndPlaceHelpers
{
    public static class MAAPopupWindowConstants
    {
        public const int WindowLeftPadding = 8;

        public const int WindowTopPadding = 28;

        private const int WindowNormalWidth = 16;

        private const int WindowMaximizedHeight = 20;

        private const int WindowNormalHeight = 36;

        /// <summary>
        /// The arguments follow the constructor order, not the declaration order: 16 becomes
        /// NormalWidth, 36 becomes NormalHeight and 20 becomes MaximizedHeight. The private
        /// constants are reachable only through this instance.
        /// </summary>
        public static readonly PopupWindowOffset DefaultPopupWindowOffset = new(WindowLeftPadding, WindowTopPadding, WindowNormalWidth, WindowNormalHeight, WindowMaximizedHeight);
    }

    public class PopupWindowOffset
    {
        private readonly int _left;

        private readonly int _top;

        private readonly int _normalWidth;

        private readonly int _normalHeight;

        private readonly int _maximizedHeight;

        public PopupWindowOffset(int left, int top, int normalWidth, int normalHeight, int maximizedHeight)
        {
            this._left = left;
            this._top = top;
            this._normalWidth = normalWidth;
            this._normalHeight = normalHeight;
            this._maximizedHeight = maximizedHeight;
        }

        public int Left => _left;

        public int Top => _top;

        public int NormalWidth => _normalWidth;

        public int NormalHeight => _normalHeight;

        public int MaximizedHeight => _maximizedHeight;
    }
}
