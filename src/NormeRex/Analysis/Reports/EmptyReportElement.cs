using NormeRex.Data.Xml;

namespace NormeRex.Analysis.Reports {
/// <summary>
/// A report element that is empty (contains no data).
/// </summary>
public class EmptyReportElement : BaseReportElement {
private readonly string _id;

/// <summary>
/// The id is collected so the matching element can be removed from the word template.
/// </summary>
public EmptyReportElement(string id) {
_id = id;
}

public string Id {
get { return _id; }
}
}
}
