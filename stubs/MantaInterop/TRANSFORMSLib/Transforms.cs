// Stand-in for the COM classes TransformManager and TransformCollection of the legacy instrument software's type library
// TRANSFORMSLib (no COM here): plain in-memory objects. It compiles into the library (not into a stubs project), because it
// implements the type library's interface ITransformCollection and declares the transform interfaces the library declares nowhere else.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TRANSFORMSLib
{
    /// <summary>
    /// The transforms of a protocol: its template, the configured transforms and the size of the report images.
    /// </summary>
    public class TransformManager
    {
        public TransformManager()
        {
            Configured = new TransformCollection();
        }

        public object Template { get; set; }

        public object Configured { get; set; }

        public int ReportImageHeight { get; set; }

        public int ReportImageWidth { get; set; }
    }

    /// <summary>
    /// Configured transforms in their order (1-based, as the COM collection's); none when new.
    /// </summary>
    public class TransformCollection : ITransformCollection
    {
        private readonly List<ITransform> items = new List<ITransform>();

        public int Count
        {
            get { return items.Count; }
        }

        public object Item(object ElementNo)
        {
            return items[Convert.ToInt32(ElementNo) - 1];
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// A transform that makes an analysis control (a chart or table the reports show).
    /// </summary>
    public interface ITransformAnalysisControl
    {
    }

    /// <summary>
    /// A transform that exports its results as XML.
    /// </summary>
    public interface ITransformSupportsExportAsXml
    {
        string ExportResultsAsXml();
    }
}
