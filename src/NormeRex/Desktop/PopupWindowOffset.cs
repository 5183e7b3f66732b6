/*
 * Holds five integer offsets for a popup: left and top margins, a width and height for the normal
 * window state, and a height for the maximized state. The constructor sets them once, and the
 * get-only properties read them back unchanged.
 */
namespace NormeRex.Desktop
{
    /// <summary>
    /// 弹出框偏移量的数据类
    /// </summary>
    public class PopupWindowOffset
    {
        private readonly int _left;
        private readonly int _top;
        private readonly int _normalWidth;
        private readonly int _normalHeight;
        private readonly int _maximizedHeight;

        /// <summary>
        /// No range checks are made, so negative or zero values are stored as given.
        /// </summary>
        public PopupWindowOffset(int left, int top, int normalWidth, int normalHeight, int maximizedHeight)
        {
            _left = left;
            _top = top;
            _normalWidth = normalWidth;
            _normalHeight = normalHeight;
            _maximizedHeight = maximizedHeight;
        }

        /// <summary>
        /// 左侧偏移量
        /// </summary>
        public int Left => _left;

        /// <summary>
        /// 顶部偏移量
        /// </summary>
        public int Top => _top;

        /// <summary>
        /// 正常大小(正常状态下）宽度
        /// </summary>
        public int NormalWidth => _normalWidth;

        /// <summary>
        /// 正常大小（正常状态下）高度
        /// </summary>
        public int NormalHeight => _normalHeight;

        /// <summary>
        /// 最大化大小（最大化状态下）高度
        /// </summary>
        public int MaximizedHeight => _maximizedHeight;
    }
}
