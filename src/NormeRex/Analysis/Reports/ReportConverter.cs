using NormeRex.Data;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using ReportBuilders;
using static ReportBuilders.PageBreakCast;

namespace NormeRex.Analysis.Reports {
/// <summary>
/// A converter that converts ITableData objects into a Report Xml.
/// </summary>
/// <remarks>
/// Converters:
/// - Convert from a tablular data object into an xml object which can be serialized to an xml file.
/// </remarks>
public class ReportConverter : IReportConverter {
private readonly Lazy<IFontSource> _fontSource;
private readonly ILog _log;
private readonly ReportConverterRegistry _converterFactory;

// The font source is made when a converter first reads it (the electronic signature table), since the system fonts
// are WPF's.
public ReportConverter(Lazy<IFontSource> fontSource, ILog log) {
_fontSource = fontSource;

_log = log;
_converterFactory = new ReportConverterRegistry(fontSource, Log);
}

private IFontSource FontSource {
get { return _fontSource.Value; }
}

private ILog Log {
get { return _log; }
}

private ReportConverterRegistry ConverterFactory {
get { return _converterFactory; }
}

/// <inheritdoc />
public Report Convert(IEnumerable<ITableData> items) {
var converted = new List<BaseReportElement>();

foreach (var item in items) {
var converter = ConverterFactory.GetConverter(item);

// Items with no registered converter are skipped without logging.
if (converter == null) {
continue;
}

converted.AddRange(converter.Convert(item));
}

// Group together all xml elements derived from EmptyReportElement.
var emptyElements =
converted
.OfType<EmptyReportElement>().ToArray();

// Null entries and the empty elements (named in WordTemplateRemoveReferences instead) are dropped
// before trimming, so neither can hide a final page break.
var elements =
converted
.Where(element => element != null && !(element is EmptyReportElement))
.ToList();

RemoveTrailingPageBreak(elements);

return new Report() {
Items = elements.ToArray(),
WordTemplateRemoveReferences = emptyElements.Any()
? CsvFormatter.ConvertToCsv(
emptyElements.Select(element => element.Id),

CultureInfoHolder.Value
)
: ""
};
}

// Remove the last element if it is a page break.
private void RemoveTrailingPageBreak(IList<BaseReportElement> elements) {
// Only one trailing page break is removed; an empty list is left unchanged.
if (AsPageBreak(elements.LastOrDefault()) != null) {
elements.RemoveAt(elements.Count - 1);
}
}
}
}
