using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace MiraVia
{
    /// <summary>
    /// <para>Stores the repeat count and the bitmap images of the sequence step.</para>
    /// </summary>
    public class StepContainer
    {
        /// <summary>
        /// Plain value with no validation or change notification.
        /// </summary>
        private int _repeatCount;
        private List<RenderTargetBitmap> _bitmaps;

        public StepContainer()
        {
            // Always set here, so Bitmaps is never null for callers.
            Bitmaps = new List<RenderTargetBitmap>();
        }

        /// <summary>
        /// how often a sample has to be taken for this sequence step 
        /// </summary>
        public int RepeatCount { get => _repeatCount;
            set => _repeatCount = value; }

        /// <summary>
        /// the bitmap images of this sequence step
        /// </summary>
        public List<RenderTargetBitmap> Bitmaps { get => _bitmaps; 
            // Private setter keeps the list instance fixed; callers change only its contents.
            private set => _bitmaps = value; }

        /// <summary>
        /// <para>Adds a preview bitmap to this instance; null is ignored.</para>
        /// </summary>
        /// <param name="bitmap"></param>
        public void AddBitmap(RenderTargetBitmap bitmap)
        {
            if (bitmap != null) Bitmaps.Add(bitmap);
        }
    }
}
