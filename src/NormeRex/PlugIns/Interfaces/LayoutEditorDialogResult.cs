/*
 * Immutable outcome of the layout editor dialog. Its constructor is private, so Cancelled and
 * Saved are the only ways to build one. Cancelled gives IsSaved false with a null Layout.
 */
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.PlugIns.Interfaces
{
    public class LayoutEditorDialogResult
    {
        private readonly bool _isSaved;
        private readonly BaseLayout _layout;

        private LayoutEditorDialogResult(bool isSaved, BaseLayout layout)
        {
            _isSaved = isSaved;
            _layout = layout;
        }

        public bool IsSaved => _isSaved;

        public BaseLayout Layout => _layout;

        public static LayoutEditorDialogResult Cancelled()
        {
            return new LayoutEditorDialogResult(false, null);
        }

        /// <summary>
        /// The layout is stored as given without a null check, so IsSaved can be true while Layout
        /// is null.
        /// </summary>
        public static LayoutEditorDialogResult Saved(BaseLayout layout)
        {
            return new LayoutEditorDialogResult(true, layout);
        }
    }
}
