using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Desktop.AnalysisControls.UserControls
{
    /// <summary>
    /// The chart's description beside the plot: one common report, or one report a tag value of which the panel shows
    /// the one of the selected tag (Mode TagSelection).
    /// </summary>
    public class DescriptionPanel : UserControl, IDisposable
    {
        private readonly List<DescriptionItem> items = new List<DescriptionItem>();

        public IDependencyContainer Container { get; set; }

        public DescriptionMode Mode { get; private set; }

        /// <summary>The reports the panel holds, with their tags (none for the common description).</summary>
        public IReadOnlyList<DescriptionItem> Items => items;

        /// <summary>The report shown now (null when there is none).</summary>
        public Report SelectedReport => items.FirstOrDefault(item => item.IsSelected)?.Report;

        public void InitializeCommonDescription(Report report)
        {
            items.Clear();
            Mode = DescriptionMode.Common;
            items.Add(new DescriptionItem(report, null) { IsSelected = true });
            Content = report;
        }

        public void AddTaggedDescriptionItem(Report report, string tag, bool isSelected)
        {
            if (Mode != DescriptionMode.TagSelection)
            {
                items.Clear();
                Mode = DescriptionMode.TagSelection;
            }

            items.Add(new DescriptionItem(report, tag));
            if (isSelected)
            {
                ChangeSelectedTag(tag);
            }
        }

        public void ChangeSelectedTag(string tag)
        {
            foreach (var item in items)
            {
                item.IsSelected = string.Equals(item.Tag, tag);
            }

            Content = SelectedReport;
        }

        public void Dispose()
        {
            items.Clear();
            Content = null;
        }

        public sealed class DescriptionItem
        {
            public DescriptionItem(Report report, string tag)
            {
                Report = report;
                Tag = tag;
            }

            public Report Report { get; }

            public string Tag { get; }

            public bool IsSelected { get; set; }
        }
    }
}
