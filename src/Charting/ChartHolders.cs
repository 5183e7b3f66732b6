/*
 * Sealed holder classes each keep one static field that starts null until code assigns it. Every
 * reader shares the same value, with no locking. IContainerSelector exposes supported
 * measurements, container IDs and a subset string, and sets the IDs and subset together in one
 * call.
 */
using System;
namespace Charting
{
    internal sealed class ErrorHolder
    {
        internal static Exception Error;
    }
}
namespace Charting
{
    internal sealed class EditorHolder
    {
        internal static NormeRex.Desktop.MeasurementsEditor.MeasurementsEditor Editor;
    }
    internal sealed class TextHolder
    {
        internal static string Text;
    }
}
namespace Charting
{
    using System.Collections.Generic;
    internal interface IContainerSelector
    {
        NormeRex.Data.SupportedMeasurements SupportedMeasurements { get; }
        IEnumerable<string> ContainerIDs { get; }
        string ContainerSubset { get; }
        void SelectContainers(IEnumerable<string> containerIds, string containerSubset);
    }
}
namespace Charting
{
    using System;
    using System.Collections.Generic;
    internal sealed class StringPairStore
    {
        /// <summary>
        /// The list itself is null until assigned, so callers must create it before adding pairs.
        /// </summary>
        internal static List<Tuple<string, string>> Pairs;
    }
}
