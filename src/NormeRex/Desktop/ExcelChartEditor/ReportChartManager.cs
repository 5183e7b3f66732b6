/*
 * Connects a workbook view to a chart customization editor through an ICAEWorkbookUIManager and
 * rewrites report XML when a chart is customized. Integrate swaps in a UI manager, requests the
 * report XML through ReportXmlRequested, passes the chart Ids found in it to the manager, and then
 * subscribes to the manager's events. A chart menu click finds the chart element by Id,
 * deserializes it into a ReportChart and opens the editor. On a positive close, the customization
 * is applied to the matching charts, the report is re-serialized into _reportXml, and ChartUpdated
 * is raised. UpdateXmlTransformWithCustomization and UpdateQCWithCustomization separately write
 * CustomizationText into a transform document or a QC observation, and the first depends on
 * _chartType, which is set when the editor opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.ReportConverter;
using NormeRex.Data.Xml;
using NormeRex.Desktop.ExcelChartEditor.Helpers;
using NormeRex.PlugIns;
using SpreadsheetGear.Windows.Controls;
using Logger = NormeRex.Common.Logger;


namespace NormeRex.Desktop.ExcelChartEditor
{
public class ReportChartManager : IDisposable
{
    #region Fields

    /// <summary>
    /// Never null after construction; it builds the default UI manager and resolves
    /// IProtocolQCGateway on every access of QCGateway.
    /// </summary>
    private readonly IDependencyContainer _container;
    /// <summary>
    /// The manager whose events are subscribed in Focus; Integrate disposes the previous one and
    /// replaces it.
    /// </summary>
    private ICAEWorkbookUIManager _caeWorkbookUIManager;

    /// <summary>
    /// Report XML received from ReportXmlRequested, or the rebuilt XML after a customization; it
    /// stays null until FillWithReportXml succeeds.
    /// </summary>
    private string _reportXml;

    private const string ChartString = "Chart";
    private const string DefinitionPrefix = "def:";
    /// <summary>
    /// Type of the chart most recently opened in the editor; GetTransformContent uses it to choose
    /// between the plate-based and transform-based lookups.
    /// </summary>
    private CustomizableChartType _chartType;

    #endregion

    #region Properties

    /// <summary>
    /// Serialized ChartCustomization XML, also set from the editor result on close; null or empty
    /// means the customization node is removed from the transform XML.
    /// </summary>
    public string CustomizationText { get; set; }

    /// <summary>
    /// UsePlex and UseRack together select the container name used as Prefix, which chart Ids may
    /// carry followed by digits.
    /// </summary>
    public bool UsePlex { get; set; }

    public bool UseRack { get; set; }

    #endregion

    #region Events

    public event EventHandler<ReportChartManagerErrorEventArgs> ErrorOccurred;

    public event EventHandler<ChartUpdatedEventArgs> ChartUpdated;

    /// <summary>
    /// A handler must fill ReportXmlText on the args; with no handler or empty text, integration
    /// stops before any workbook events are wired.
    /// </summary>
    public event EventHandler<ReportXmlTextEventArgs> ReportXmlRequested;

    public event EventHandler<MessageBoxResultEventArgs> UnsavedChangesQuestion;

    #endregion

    #region Constructors

    public ReportChartManager(IDependencyContainer container)
    {
        _container = container ?? throw new ArgumentNullException(nameof(container));
    }

    #endregion

    #region Public Methods

    public void Integrate(WorkbookView workbook, bool clearExistingContextMenuItems)
    {
        // Builds a default UI manager from the container for this workbook.
        Integrate(workbook, clearExistingContextMenuItems, new CAEWorkbookUIManager(Container));
    }

    internal void AttachWorkbookUIManager(ICAEWorkbookUIManager caeWorkbookUIManager)
    {
        // Injects a prepared manager, passing no workbook view and false for clearing context menu
        // items.
        Integrate(null, false, caeWorkbookUIManager);
    }

    private void Integrate(WorkbookView workbook, bool clearExistingContextMenuItems,  ICAEWorkbookUIManager caeWorkbookUIManager)
    {
        // Unsubscribes from the old manager before disposing it, so none of this class's handlers
        // stay attached to it.
        UnFocus();
        _caeWorkbookUIManager?.Dispose();

        _caeWorkbookUIManager = caeWorkbookUIManager;
        // Report XML must be available before wiring; on failure the new manager stays stored but
        // is neither initialized nor subscribed.
        if (!FillWithReportXml())
        {
            return;
        }

        _caeWorkbookUIManager.InitializeWorkbookEvents(workbook, clearExistingContextMenuItems);
        Focus();

        Logger.Debug("Context menu item integrated into report workbook", ConstHelper.LoggerCatalogName);
    }

    public string UpdateXmlTransformWithCustomization(string originalXml, string chartId)
    {
        // LoadXml throws on malformed input; nothing here catches it.
        var xmlDocument = GetDocumentFromXml(originalXml);
        // With no matching chart content node, the input string is returned unchanged rather than
        // a re-serialized copy.
        if (!GetTransformContent(xmlDocument, chartId, out var chartContentNode))
        {
            return originalXml;
        }

        // Depth-first search, so a ChartCustomization node nested at any depth under the chart
        // content can be found.
        var customizationNode = GetChildNodeFromOtherNodeByName(chartContentNode, "ChartCustomization");

        if (string.IsNullOrEmpty(CustomizationText))
        {
            customizationNode?.ParentNode?.RemoveChild(customizationNode);
            return xmlDocument.OuterXml;
        }

        UpdateChartCustomizationNode(chartContentNode, customizationNode);
        return xmlDocument.OuterXml;
    }

    private void UpdateChartCustomizationNode(XmlNode chartContentNode, XmlNode customizationNode)
    {
        // The root element of CustomizationText becomes the new customization node.
        var customizationDocument = GetDocumentFromXml(CustomizationText);
        if (customizationDocument.DocumentElement == null)
        {
            return;
        }

        // ImportNode is required because the node belongs to another document and cannot be
        // inserted directly.
        var node = chartContentNode.OwnerDocument.ImportNode(customizationDocument.DocumentElement, true);
        if (customizationNode != null)
        {
            // The existing node is removed and the new one is prepended to the same parent, so it
            // ends up as that parent's first child.
            var parent = customizationNode.ParentNode;
            var removingResult = parent.RemoveChild(customizationNode);

            var prependResult = parent.PrependChild(node);
        }
        else
        {
            // When chart content sits directly under Report, the node goes in as its first child.
            // Otherwise it goes into the first child of its Settings child, and nothing changes if
            // either is missing.
            if (string.Equals(chartContentNode.ParentNode?.Name, "Report"))
            {
                var prependResult = chartContentNode.PrependChild(node);
            }
            else
            {
                var settingsNode = chartContentNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(n => string.Equals(n.Name, "Settings"));
                if (settingsNode == null)
                {
                    return;
                }

                var firstChild = settingsNode.FirstChild;
                if (firstChild == null)
                {
                    return;
                }

                var prependResult = firstChild.PrependChild(node);
            }
        }
    }

    public void UpdateQCWithCustomization(string chartId)
    {
        // Exceptions are reported through ErrorOccurred instead of being thrown to the caller.
        try
        {
            UpdateQCWithCustomizationInternal(chartId);
        }
        catch (Exception e)
        {
            OnErrorOccurred("Failed to update Quality Report settings\r\n" + e.Message);
        }
    }

    private void UpdateQCWithCustomizationInternal(string chartId)
    {
        var qualityControl = QCGateway.Get();
        // Matches an observation whose name followed by its type label appears in chartId. For
        // example, name "Glu" with Cusum output matches any id containing "GluCUSUM". Unlisted
        // outputs give a null label, so only the name must match, and the first match wins.
        var observation = qualityControl.Observations.FirstOrDefault(o => chartId.Contains($"{o.Name}{GetObservationTypeName(o.Output)}"));

        if (observation == null)
        {
            return;
        }

        var customization = ModelSerializer.DeserializeString<ChartCustomization>(CustomizationText);
        observation.ChartCustomization = customization;

        // Writes the whole QC object back and keeps its current included-to-report flag.
        QCGateway.Set(qualityControl, QCGateway.IsIncludedToReport());
    }

    private string GetObservationTypeName(ObservationOutput observationOutput)
    {
        switch (observationOutput)
        {
            case ObservationOutput.Cusum:
                return "CUSUM";
            case ObservationOutput.LeveyJennings:
                // Uses an en dash, not a hyphen, so ids must contain the same character to match.
                return "Levey\u2013Jennings";
            case ObservationOutput.ControlChart:
                return "Control Chart";
            default:
                return null;
        }
    }

    #endregion

    /// <summary>
    /// Chart types that use customization attributes are searched only through the plate lookup,
    /// and a failure there returns false without trying the transform lookup. All other types use
    /// only the transform lookup.
    /// </summary>
    private bool GetTransformContent(XmlDocument xmlDocument, string id, out XmlNode result)
    {
        result = null;

        if (!UseCustomizationAttributes || !GetTransformContentNameBasedOnPlate(xmlDocument, id, out result))
        {
            return !UseCustomizationAttributes && GetTransformContentNameBasedOnTransform(xmlDocument, id, out result);
        }

        return true;
    }

    private IDependencyContainer Container => _container;

    /// <summary>
    /// Resolved anew from the container on each access.
    /// </summary>
    private IProtocolQCGateway QCGateway => Container.Resolve<IProtocolQCGateway>();

    private bool UseCustomizationAttributes => _chartType == CustomizableChartType.FlexiPlot ||
                                               _chartType == CustomizableChartType.LogLinearPlot ||
                                               _chartType == CustomizableChartType.StandardPlot ||
                                               _chartType == CustomizableChartType.Pie;

    private string Prefix => ContainerNamingHelper.GetContainerName(UsePlex, UseRack);

    private bool GetTransformContentNameBasedOnTransform(XmlDocument xmlDocument, string chartId, out XmlNode result)
    {
        result = null;
        if (xmlDocument.DocumentElement == null)
        {
            return false;
        }

        var manager = CreateXmlNamespaceManager(xmlDocument);
        // The def prefix maps to the transform namespace from CreateXmlNamespaceManager.
        var contentNodes = xmlDocument.DocumentElement.SelectNodes($"//{DefinitionPrefix}TransformContent", manager);
        if (contentNodes == null)
        {
            return false;
        }

        XmlNode content = null;
        // Anchored at the start; with no match, Length is 0 and the whole id is kept. With a
        // prefix of "Q", "Q3Abc_Part1" becomes "Abc_Part1", then "Abc".
        var chartUUID = Regex.Match(chartId, $"^{Prefix}\\d+");
        var givenChartUUID = GetChartUUID(chartId.Substring(chartUUID.Length));
        
        foreach (XmlNode contentNode in contentNodes)
        {
            // A Content matches when its parent's Id attribute concatenated with its own ItemId
            // equals the cleaned chart id. The first matching TransformContent wins.
            content = contentNode.SelectSingleNode(
                $"{DefinitionPrefix}Content[concat('{contentNode.Attributes["Id"].Value}', @ItemId) = '{givenChartUUID}']", manager);
            if (content != null)
            {
                break;
            }
        }

        if (content == null)
        {
            return false;
        }

        // Climbs from the matching Item through ReportContent to its enclosing element, which is
        // the returned chart content node.
        result = xmlDocument.DocumentElement?.SelectSingleNode(
            $"//{DefinitionPrefix}Transform/{DefinitionPrefix}ReportContent/{DefinitionPrefix}Item[@Id = '{content.Attributes["ItemId"].Value}']", manager)?
            .ParentNode?
            .ParentNode;

        return result != null;
    }

    private ReportChart GetChartXml(string chartId)
    {
        var chartNode = GetChartNodeFromReportXml(chartId);
        if (chartNode != null)
        {
            return CreateChartFromNode(chartNode);
        }

        return null;
    }

    private ReportChart CreateChartFromNode(XmlNode node)
    {
        // Wraps the node in an empty serialized Report so XmlSerializer can read it as part of a
        // report. The result is null when the first item is not a ReportChart.
        var baseReportDoc = GetDocumentFromXml(ModelSerializer.SerializeToString(new Report()));
        var importedNode = baseReportDoc.ImportNode(node, true);
        var newNode = baseReportDoc.DocumentElement.AppendChild(importedNode);

        return ModelSerializer.DeserializeString<Report>(baseReportDoc.WriteToXml()).Items.FirstOrDefault() as ReportChart;
    }

    private string GetChartXmlWithCustomization(ChartCustomization customization, string chartId)
    {
        var report = ModelSerializer.DeserializeString<Report>(_reportXml);
        var reportCharts = report.Items.OfType<ReportChart>().ToArray();

        // Not anchored, unlike the lookup in GetTransformContentNameBasedOnTransform. Without a
        // prefix-and-digits match, only the exact Id and its parts are customized.
        var index = Regex.Match(chartId, $"{Prefix}\\d+").Value;
        if (String.IsNullOrEmpty(index))
        {
            var chart = reportCharts.FirstOrDefault(c => string.Equals(c.Id, chartId));
            if (chart != null)
            {
                Recurse(chart, reportCharts).ForEach(c => ApplyCustomizationFromQC(c, customization));
            }
        }
        else
        {
            // With a match, every chart whose Id is any prefix index followed by the same
            // remainder is customized, so all containers receive the same settings.
            var correctChartId = chartId.Substring(index.Length);
            var charts = report.Items.OfType<ReportChart>().Where(r => Regex.IsMatch(r.Id, $"{Prefix}\\d+{correctChartId}$")).ToArray();

            for (int i = 0; i < charts.Length; i++)
            {
                var chart = charts[i];
                Recurse(chart, reportCharts).ForEach(c => ApplyCustomizationFromQC(c, customization));
            }
        }

        // Returns the whole report as indented XML, not just the edited charts.
        using (var stringWriter = new StringWriter())
        using (var xmlTextWriter = new XmlTextWriter(stringWriter) { Formatting = Formatting.Indented })
        {
            GetDocumentFromXml(ModelSerializer.SerializeToString(report)).WriteTo(xmlTextWriter);

            return stringWriter.ToString();
        }
    }

    private IEnumerable<ReportChart> Recurse(ReportChart parent, IEnumerable<ReportChart> charts)
    {
        // An Id with no "_PartN" suffix yields only the chart itself. "Abc_Part2" instead yields
        // every chart whose Id starts with "Abc", including "Abc_Part1".
        var parentChartName = GetChartUUID(parent.Id);
        if (string.Equals(parentChartName, parent.Id))
        {
            return new[] { parent };
        }

        return charts.Where(c => c.Id.StartsWith(parentChartName));
    }

    private string GetChartUUID(string id)
    {
        // Only one digit before the end matches, so "Abc_Part12" comes back unchanged; otherwise
        // the Id is cut at the first "_Part".
        if (!Regex.IsMatch(id, "_Part\\d$"))
        {
            return id;
        }

        return id.Substring(0, id.IndexOf("_Part"));
    }

    private void ApplyCustomizationFromQC(ReportChart chart, ChartCustomization customization)
    {
        // Resetting first means a null customization clears earlier settings instead of leaving
        // them.
        chart.ResetCustomization();
        if (customization != null)
        {
            chart.ApplyCustomizationToChart(customization);
            // Axis 0 is applied with false and axis 1 with true, so the chart is expected to have
            // at least two axes.
            chart.Axis[0].ApplyCustomizationToAxis(customization, chart.CustomizableChartType, false);
            chart.Axis[1].ApplyCustomizationToAxis(customization, chart.CustomizableChartType, true);
        }
    }

    private XmlNode GetChartNodeFromReportXml(string id)
    {
        var doc = GetDocumentFromXml(_reportXml);
        // The "ns" prefix is bound to the namespace from Report's XmlRoot attribute, because XPath
        // cannot match default-namespace elements without a prefix.
        var rootAttribute = typeof(Report).GetCustomAttribute(typeof(XmlRootAttribute)) as XmlRootAttribute;
        var nameSpaceManager = new XmlNamespaceManager(doc.NameTable);
        nameSpaceManager.AddNamespace("ns", rootAttribute.Namespace);
        var documentElement = doc.DocumentElement;

        return documentElement?.SelectSingleNode($"//ns:{ChartString}[@Id='{id}']",
            nameSpaceManager);
    }

    private XmlDocument GetDocumentFromXml(string xml)
    {
        var document = new XmlDocument();
        document.LoadXml(xml);
        return document;
    }

    private bool FillWithReportXml()
    {
        var chartUUIDs = new List<string>();
        var args = new ReportXmlTextEventArgs();
        OnReportXmlRequested(args);
        if (string.IsNullOrEmpty(args.ReportXmlText))
        {
            Logger.Debug("Report xml is empty. Integration failed.", ConstHelper.LoggerCatalogName);
            return false;
        }
        
        _reportXml = args.ReportXmlText;

        var doc = GetDocumentFromXml(_reportXml);
        // Collects every element named Chart with a non-empty Id attribute. Duplicates are kept.
        var nodeList = doc.GetElementsByTagName(ChartString).OfType<XmlNode>();

        foreach (var node in nodeList)
        {
            var attributes = node.Attributes;
            var uuidXml = attributes == null ? String.Empty : attributes.OfType<XmlAttribute>().FirstOrDefault(a => string.Equals(a.Name, "Id"))?.Value;
            if (!string.IsNullOrEmpty(uuidXml))
            {
                chartUUIDs.Add(uuidXml);
            }
        }
        // Integrate assigns the manager before calling this, so it receives the Ids there.
        _caeWorkbookUIManager?.FillExistingCharts(chartUUIDs);
        return true;
    }


    public void Dispose()
    {
        // Only removes handlers; the UI manager itself is not disposed here.
        UnFocus();
    }

    private void Focus()
    {
        _caeWorkbookUIManager.ChartMenuItemClick += CaeWorkbookUIManagerOnChartMenuItemClick;
        _caeWorkbookUIManager.ErrorOccurred += CaeWorkbookUIManagerOnErrorOccurred;
        _caeWorkbookUIManager.UnsavedChangesActionRequested += CaeWorkbookUIManagerOnUnsavedChangesActionRequested;
    }

    private void CaeWorkbookUIManagerOnChartMenuItemClick(object sender, RoutedEventArgs e)
    {
        VisualizeChartEditWindow();
    }

    private void VisualizeChartEditWindow()
    {
        var chartId = _caeWorkbookUIManager.GetCurrentChartId();
        var chart = GetChartXml(chartId);
        if (chart == null)
        {
            Logger.Error($"Can't get chart xml with {chartId} id from report content.", ConstHelper.LoggerCatalogName);
            OnErrorOccurred("Chart xml wasn't found at report.");
            return;
        }

        // Recorded so that later transform lookups in GetTransformContent pick the matching
        // strategy.
        _chartType = chart.CustomizableChartType;

        // Removing before adding keeps repeated openings from stacking the close handler.
        _caeWorkbookUIManager.CAEWindowClosed -= CaeWorkbookUICAEWindowClosed;
        _caeWorkbookUIManager.CAEWindowClosed += CaeWorkbookUICAEWindowClosed;
        _caeWorkbookUIManager.ShowCAEWindow(chart);
    }

    private void CaeWorkbookUICAEWindowClosed(object sender, CAEResultEventArgs args)
    {
        // A negative result, or empty rebuilt XML, leaves _reportXml and CustomizationText
        // unchanged.
        if (args.Result)
        {
            // The current chart id is read again at close time, not taken from when the editor
            // opened.
            var uuid = _caeWorkbookUIManager.GetCurrentChartId();
            var resultXml = GetChartXmlWithCustomization(args.ChartCustomization, uuid);

            if (!string.IsNullOrEmpty(resultXml))
            {
                _reportXml = resultXml;
                CustomizationText = args.CustomizationText;
                OnChartUpdated(uuid, _reportXml, args.ChartType);
                Logger.Info($"Chart Element {uuid} customized with\r\n{args.CustomizationText}", ConstHelper.LoggerCatalogName);
            }
        }
    }

    private void UnFocus()
    {
        if (_caeWorkbookUIManager == null)
        {
            return;
        }

        _caeWorkbookUIManager.ChartMenuItemClick -= CaeWorkbookUIManagerOnChartMenuItemClick;
        _caeWorkbookUIManager.ErrorOccurred -= CaeWorkbookUIManagerOnErrorOccurred;
        _caeWorkbookUIManager.UnsavedChangesActionRequested -= CaeWorkbookUIManagerOnUnsavedChangesActionRequested;
    }

    private void CaeWorkbookUIManagerOnUnsavedChangesActionRequested(object sender, MessageBoxResultEventArgs e)
    {
        OnUnsavedChangesQuestion(e);
    }

    private void CaeWorkbookUIManagerOnErrorOccurred(object sender, string e)
    {
        OnErrorOccurred(e);
    }

    private void OnChartUpdated(string id, string newXml, CustomizableChartType chartType)
    {
        // With no subscribers nothing happens.
        if (ChartUpdated == null)
        {
            return;
        }

        ChartUpdated(this, new ChartUpdatedEventArgs(id, newXml, chartType));
    }

    private void OnErrorOccurred(string errorMessage)
    {
        if (ErrorOccurred == null)
        {
            return;
        }

        ErrorOccurred(this, new ReportChartManagerErrorEventArgs(errorMessage));
    }

    private void OnReportXmlRequested(ReportXmlTextEventArgs args)
    {
        ReportXmlRequested?.Invoke(this, args);
    }

    private void OnUnsavedChangesQuestion(MessageBoxResultEventArgs args)
    {
        UnsavedChangesQuestion?.Invoke(this, args);
    }

    private XmlNode GetChildNodeFromOtherNodeByName(XmlNode xmlNode, string key)
    {
        // Children are checked in order, and each child's subtree is searched before its later
        // siblings. Returns null when no node has the name.
        return xmlNode.ChildNodes.OfType<XmlNode>().Select(node =>
            string.Equals(node.Name, key) ? node : GetChildNodeFromOtherNodeByName(node, key)).FirstOrDefault(node => node != null);
    }

    private XmlNamespaceManager CreateXmlNamespaceManager(XmlDocument document, string namespaceReference = null)
    {
        var manager = new XmlNamespaceManager(document.NameTable);
        // The "def" prefix is bound to the given namespace, or to the default transform namespace
        // when none is passed.
        manager.AddNamespace(DefinitionPrefix.Replace(":", string.Empty),
            !string.IsNullOrEmpty(namespaceReference) ? namespaceReference : "http://www.normerex.com/matrixtransformanalysis");
        return manager;
    }

    private bool GetTransformContentNameBasedOnPlate(XmlDocument xmlDocument, string chartUUID, out XmlNode result)
    {
        var baseChartId = GetChartUUID(chartUUID);
        // First tries a direct child of def:Report with the Id stripped of any "_PartN" suffix.
        result = xmlDocument.SelectSingleNode($"//{DefinitionPrefix}Report/*[@Id='{baseChartId}']", CreateXmlNamespaceManager(xmlDocument));
        if (result == null)
        {
            // Falls back to deserializing the whole document and choosing the first report item
            // whose Id, preceded by Prefix and digits, ends the base chart id.
            var reportItem = ModelSerializer.DeserializeString<MatrixTransformAnalysis>(xmlDocument.OuterXml).Report.Items
                .FirstOrDefault(item => Regex.IsMatch(baseChartId, $"{Prefix}\\d+{item.Id}$"));
            if (reportItem != null)
            {
                result = xmlDocument.SelectSingleNode($"//{DefinitionPrefix}Report/*[@Id='{reportItem.Id}']", CreateXmlNamespaceManager(xmlDocument));
            }
        }

        return result != null;
    }
}
}
