/*
 * After a transform is added, gives each report content item of that transform an Id that no other
 * transform's item uses, built from the item's Name plus the lowest free number counting from 1.
 * Report content entries that pointed at an item's previous Id are repointed to its new one, so
 * the report keeps referring to the same item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;

namespace NormeRex.MatrixTransform.EditorControl
{
    internal class TransformReportContentCorrector
    {
        public TransformReportContentCorrector(MatrixTransformAnalysis mtaModel)
        {
            if (mtaModel == null)
            {
                throw new ArgumentNullException(nameof(mtaModel));
            }
            this.MtaModel = mtaModel;
        }

        private MatrixTransformAnalysis MtaModel { get; }

        public void Correct(int transformIndex)
        {
            // add here because we will adding transforms later
            var reports = this.MtaModel.GetTransformContentReportItems()?.Where(report => report.HasContent()).SelectMany(report => report.Content).ToList();

            // Get Transform Content Item Id
            var addedTransform = this.MtaModel.Transforms.Transform[transformIndex];
            // The added transform is left out of this list, so its items' current Ids do not block
            // their own new Ids.
            var itemList = this.MtaModel.Transforms.Transform.Where(t => t != addedTransform && t.HasReportContent())
                .SelectMany(content => content.ReportContent.Item)
                .ToList();
            foreach (var item in addedTransform.ReportContent.Item)
            {
                var oldItemId = item.Id;
                item.Id = this.GetFirstUniqueId(itemList, item.Name);
                // Each renamed item joins itemList at once, so two items with the same Name in the
                // added transform get different numbers, such as Name1 and Name2.
                itemList.Add(item);

                // Items that had no Id, or whose Id did not change, have no report entries to
                // repoint.
                if (string.IsNullOrEmpty(oldItemId))
                {
                    continue;
                }

                if (string.Compare(oldItemId, item.Id) == 0)
                {
                    continue;
                }

                var reportList = reports?.Where(content => string.Compare(content.ItemId, oldItemId) == 0).ToList();
                if (reportList == null)
                {
                    continue;
                }

                foreach (var report in reportList)
                {
                    report.ItemId = item.Id;
                }
            }
        }

        /// <summary>
        /// Finds the id of the item using the base name
        /// </summary>
        private string GetFirstUniqueId(IList<TransformContentItem> items, string nameBase, int startWith = 1)
        {
            // The only exit is the return; with the ids Name1 and Name2 already taken, the loop
            // returns Name3.
            for (int i = startWith; true; i++)
            {
                var itemId = string.Format("{0}{1}", nameBase, i);
                if (items.All(item => string.Compare(item.Id, itemId) != 0))
                {
                    return itemId;
                }
            }
        }
    }
}
