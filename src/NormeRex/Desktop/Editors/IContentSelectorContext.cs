/*
 * Contract between the selector panel and its editor: load items for a transform, read them back,
 * and produce summary text.
 */
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
    public interface IContentSelectorContext
    {
        void InitData(ITransformAnalysisContext context, int zTransformIndex, TransformContentReportContent[] items);
        TransformContentReportContent[] GetData();
        string GetSummary();
    }
}
