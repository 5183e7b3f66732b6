/*
 * Snapshots the sample type id and group at each position of the builder's current container,
 * once, at construction. ApplyBackup writes that snapshot back as a silent preview. Discard writes
 * it back and raises the builder's container-changed event, so listeners redraw the restored
 * samples.
 */
using System.Collections.Generic;
using System.Linq;
using static NormeRex.Data.Layout.LayoutDetails;

namespace NormeRex.Desktop.Controls.LayoutEditor.ViewModels
{
    /// <summary>
    /// This backup is used to display and test shape change samples.
    /// </summary>
    public class BackupPlate
    {
        private readonly LayoutBuilder _layoutBuilder;

        public BackupPlate(LayoutBuilder layoutBuilder)
        {
            _layoutBuilder
                = layoutBuilder;
            RefreshState();
        }

        private LayoutBuilder LayoutBuilder => _layoutBuilder;
        private List<SampleInfo> OriginalSamples { get; set; }

        private void RefreshState()
        {
            var originalSamples = LayoutBuilder
                .UserLayout.Containers[LayoutBuilder.CurrentContainer].Positions;

            // Each position becomes a new SampleInfo in a new list, so replacing the container's
            // positions later leaves the snapshot as it was.
            OriginalSamples = originalSamples
                .Select(c => new SampleInfo(c.TypeId, c.Group)).ToList();
        }

        public void ApplyBackup()
        {
            LayoutBuilder.FillAllAsPreview(OriginalSamples);
        }

        public void Discard()
        {
            LayoutBuilder.FillAll(OriginalSamples);
        }
    }
}
