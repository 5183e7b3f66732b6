using System;
using System.Collections.Generic;

namespace XmlToExcel.ElementProcessors {
    /// <summary>
    /// Provides cached element processor objects.
    /// </summary>
    internal static class ElementProcessorsProvider {

        /// <summary>
        /// There is one processor per type, created on first request and reused for every later
        /// element and export. Any instance field on a processor would therefore carry over between
        /// calls. The scatter processor keeps per-series state in ExportContext and in a new
        /// SeriesContext per series.
        /// </summary>
        private static Dictionary<Type, BaseElementProcessor> elementProcessors = new Dictionary<Type, BaseElementProcessor>();

        /// <summary>
        /// Retrieve <see cref="ElementProcessors.GroupTableElementProcessor"/>.
        /// </summary>
        /// <returns>An object that process group table elements for export.</returns>
        internal static GroupTableElementProcessor GetGroupTableProcessor() {
            //retrieve element processor type.
            Type key = typeof(GroupTableElementProcessor);
            //create element processor.
            if (!elementProcessors.ContainsKey(key)) {
                // The processor is created lazily on the first request. After that, the same
                // cached instance is returned and cast back to its concrete type.
                elementProcessors.Add(key, new GroupTableElementProcessor());
            }
            return (GroupTableElementProcessor)elementProcessors[key];
        }

        /// <summary>
        /// Retrieve <see cref="ElementProcessors.ScatterXYChartElementProcessor"/>.
        /// </summary>
        /// <returns>An object that process scatter xy chart elements for export.</returns>
        internal static ScatterXYChartElementProcessor GetScatterXYChartElementProcessor() {
            //retrieve element processor type.
            Type key = typeof(ScatterXYChartElementProcessor);
            //create element processor
            if (!elementProcessors.ContainsKey(key)) {
                elementProcessors.Add(key, new ScatterXYChartElementProcessor());
            }
            return (ScatterXYChartElementProcessor)elementProcessors[key];
        }

        /// <summary>
        /// Retrieve <see cref="ElementProcessors.TextElementProcessor"/>.
        /// </summary>
        /// <returns>An object that process text elements for export.</returns>
        internal static TextElementProcessor GetTextElementProcessor() {
            //retrieve element processor type.
            Type key = typeof(TextElementProcessor);
            //create element processor
            if (!elementProcessors.ContainsKey(key)) {
                elementProcessors.Add(key, new TextElementProcessor());
            }
            return (TextElementProcessor)elementProcessors[key];
        }


    }

}
