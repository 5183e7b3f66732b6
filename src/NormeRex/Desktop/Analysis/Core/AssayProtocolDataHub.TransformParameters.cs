/*
 * Reads and writes single values in the matrix-transform-analysis configuration by XPath, and
 * records transform parameter values, run notes and plate layout choices into the run details.
 * Parameter writes go from the public WriteRunDetailsTransformParameterData overloads into
 * headerDataById, then into RunDetails: as positional table data when the header has a TransNum,
 * otherwise as a named property. A change is then marked and an event raised. The RunDetails
 * writers return early while hasPendingChanges is set, and they create missing Assay and UserData
 * objects as they go.
 */
using ImportWizard;
using NormeRex.Data;
using NormeRex.Data.Persistence;
using NormeRex.Data.Rack;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Helpers;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Interfaces;
using NormeRex.PlugIns.Packages;
using NormeRex.PlugIns.Scripts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace NormeRex.Desktop.Analysis.Core
{
  public sealed partial class AssayProtocolDataHub : MarshalByRefObject, IFlagging, ISections, IMatrixTransformAnalysisOperations, IAssayContent, IMeasurementsOperations, IDisposable
  {
    /// <summary>
    /// Parses ConfigXml afresh on each call, so the returned node belongs to a new document and
    /// editing it changes nothing until that document is saved. "PlugIn" is inserted just after the
    /// leading characters accepted by IsPathPrefixChar; if the first two characters pass, it goes
    /// in at index 2. Empty input gives NodeReference.Empty, while any failure is logged and gives
    /// FromXPath(null).
    /// </summary>
    private AssayProtocolDataHub.NodeReference EvaluateMtaXPath(string xpath)
    {
      if (string.IsNullOrEmpty(xpath))
        return AssayProtocolDataHub.NodeReference.Empty;
      XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(new NameTable());
      xmlNamespaceManager.AddNamespace("tns", "http://www.normerex.com/matrixtransformanalysis");
      // Counts the leading prefix characters; the test delegate is created once and cached in
      // DelegateCache.
      int length = Enumerable.Count<char>(Enumerable.TakeWhile<char>(xpath, AssayProtocolDataHub.DelegateCache.PathPrefixCharTest ?? (AssayProtocolDataHub.DelegateCache.PathPrefixCharTest = new System.Func<char, bool>(AssayProtocolDataHub.DelegateCache.Callbacks.IsPathPrefixChar))));
      string path = xpath.Insert(length, "PlugIn");
      try
      {
        XElement root = XDocument.Parse(this.ConfigXml).Root;
        // A scalar result such as a number or string is not an IEnumerable<object>, so the cast
        // yields null and the node ends up null.
        IEnumerable<object> result = root?.XPathEvaluate(path, xmlNamespaceManager) as IEnumerable<object>;
        // Single throws when zero or several nodes match, which lands in the catch below.
        XObject node = result?.OfType<XObject>().Single<XObject>();
        return AssayProtocolDataHub.NodeReference.FromXPath(node);
      }
      catch (System.Exception ex)
      {
        this.Log.Error("Unable to validate XPath: " + xpath + ".", ex);
        return AssayProtocolDataHub.NodeReference.FromXPath(null);
      }
    }

    /// <summary>
    /// Fails when the reference is not an XPath result, the node is missing, or the node is neither
    /// an attribute nor an element. For an element, Value is the concatenated text of all its
    /// descendants.
    /// </summary>
    public bool TryGetMtaxPathValue(string mtaXPath, out string mtaValue)
    {
      mtaValue = string.Empty;
      AssayProtocolDataHub.NodeReference xpathResult = this.EvaluateMtaXPath(mtaXPath);
      if (!xpathResult.IsXPath || xpathResult.Node == null)
        return false;
      XObject node = xpathResult.Node;
      if (node is XAttribute)
      {
        mtaValue = ((XAttribute) node).Value;
        return true;
      }
      if (!(node is XElement))
        return false;
      mtaValue = ((XElement) node).Value;
      return true;
    }

    /// <summary>
    /// Does nothing when the path matches no node. Otherwise the whole reparsed document, with the
    /// one value changed, is written out and saved as the new config.
    /// </summary>
    public void UpdateMTAXPathValue(string mtaXPath, string data, bool suppressUserChangeMarkers = false)
    {
      AssayProtocolDataHub.NodeReference xpathResult = this.EvaluateMtaXPath(mtaXPath);
      if (xpathResult.Node == null)
        return;
      XObject node = xpathResult.Node;
      if (node is XAttribute)
        ((XAttribute) node).Value = data;
      // Setting an element's Value replaces all its child nodes with a single text node.
      if (node is XElement)
        ((XElement) node).Value = data;
      using (Utf8StringWriter utf8StringWriter = new Utf8StringWriter())
      {
        node.Document?.Save(utf8StringWriter);
        string inXml = utf8StringWriter.GetStringBuilder().ToString();
        this.SaveUpdatedConfigFile(inXml, suppressUserChangeMarkers);
      }
    }

    /// <summary>
    /// Throws on null or on failed validation, and nothing is saved in either case. The validator
    /// takes the string by ref, so the text that is spliced into the config and passed to
    /// RaiseMessage is the validated one.
    /// </summary>
    public void SetMatrixTransformAnalysis(global::NormeRex.Data.Xml.MatrixTransformAnalysis mta)
    {
      if (mta == null)
        throw new ArgumentNullException("mta");
      string s = ModelSerializer.SerializeToString(mta);
      string errors;
      if (!MatrixTransformAnalysisValidator.ValidateString(ref s, out errors))
        throw new InvalidMatrixTransformAnalysisConfigurationException(errors);
      string mtaConfigXml = MatrixTransformXmlHelper.ReplaceMtaConfig(this.ConfigXml, s);
      this.SaveUpdatedConfigFile(mtaConfigXml, false);
      this.RaiseMessage(s);
    }

    public global::NormeRex.Data.Xml.MatrixTransformAnalysis GetMatrixTransformAnalysis()
    {
      return this.GetMTAConfig();
    }

    public bool IsSupported => this.GetIsPluginMTA();

    /// <summary>
    /// Fills in each missing level of RunDetails.Assay.UserData and leaves existing objects
    /// untouched. A newly created Assay gets an empty ArrayTransNums, so GetArrayTransNums reads it
    /// as no entries.
    /// </summary>
    private void EnsureRunDetailsUserData()
    {
      if (this.RunDetails.Assay == null)
        this.RunDetails.Assay = new AssayRunDetailsAssay()
        {
          ArrayTransNums = ""
        };
      if (this.RunDetails.Assay.UserData == null)
        this.RunDetails.Assay.UserData = new AssayRunDetailsAssayUserData();
      if (this.RunDetails.Assay.UserData.Properties == null)
        this.RunDetails.Assay.UserData.Properties = Array.Empty<AssayRunDetailsAssayUserDataItem>();
      if (this.RunDetails.Assay.UserData.TableData != null)
        return;
      this.RunDetails.Assay.UserData.TableData = Array.Empty<string>();
    }

    public void WriteRunDetailsTransformParameterData(ParamLayoutDetails details, string data)
    {
      // The value is stored in headerDataById before the write, because the writers below read the
      // record from there, not from the data argument.
      string[] data1 = new string[1]{ data };
      this.headerDataById.SetData(details.Id, data1);
      this.WriteTransformParameterData(details, data1, false);
    }

    public void WriteRunDetailsTransformParameterData(ParamEntryDetails details, string data)
    {
      this.WriteTransformParameterData(details, new string[1]
      {
        data
      });
    }

    /// <summary>
    /// Both single-value entry overloads end here, so headerDataById is always updated before
    /// RunDetails.
    /// </summary>
    internal void WriteTransformParameterData(ParamEntryDetails details, string[] data)
    {
      this.headerDataById.SetData(details.Id, data);
      this.WriteTransformParameterData(details, data, false);
    }

    /// <summary>
    /// A null record means the write was skipped because of pending changes, so no change is marked
    /// and no event is raised.
    /// </summary>
    private void ApplyTransformParameterChange(
      TableDataRecord record,
      ITransformParameterHeader header,
      bool resizeReason)
    {
      if (record == null)
        return;
      this.State.MarkChanged(false, true, true);
      this.RaiseTransformParameterDataChanged(header, record, resizeReason);
    }

    public void WriteRunDetailsTransformParameterData(
      ParamTableDetails details,
      string[] data,
      bool resizeReason = false)
    {
      // This overload passes the details object itself to SetData instead of its Id.
      this.headerDataById.SetData(details, data);
      this.WriteTransformParameterData(details, data, resizeReason);
    }

    private void WriteTransformParameterData(
      ITransformParameterHeader header,
      string[] data,
      bool resizeReason)
    {
      // Only the first value, or "" for an empty array, reaches
      // UpdateRunDetailsTransformParameter, where it is used just for logging.
      this.ApplyTransformParameterChange(this.UpdateRunDetailsTransformParameter(header, Enumerable.FirstOrDefault<string>(data) ?? ""), header, resizeReason);
    }

    /// <summary>
    /// The presence of a TransNum decides the storage form. PushCurrentVersionSettings runs even
    /// when the writer skipped and returned null.
    /// </summary>
    private TableDataRecord UpdateRunDetailsTransformParameter(
      ITransformParameterHeader header,
      string value)
    {
      this.Log.Debug("Updating run details transform parameter data for " + header.Id + " to \"" + value + "\"...", LastExceptionHolder.LastException);
      TableDataRecord recordData;
      if (header.TransNum.HasValue)
      {
        this.Log.Debug(string.Format("Writing as TableData with TransNum={0}", header.TransNum.Value), LastExceptionHolder.LastException);
        recordData = this.WriteTableDataParameter(header);
      }
      else
      {
        this.Log.Debug("Writing as a property.", LastExceptionHolder.LastException);
        recordData = this.WritePropertyParameter(header);
      }
      this.PushCurrentVersionSettings(false, true);
      return recordData;
    }

    /// <summary>
    /// Serialises the whole record held in headerDataById as escaped CSV using
    /// CultureInfoHolder.Value.
    /// </summary>
    private TableDataRecord WriteTableDataParameter(
      ITransformParameterHeader header)
    {
      if (this.hasPendingChanges)
        return null;
      TableDataRecord tableDataRecord = this.headerDataById[header.Id];
      string s = CsvFormatter.EscapeAndConvertToCsv(tableDataRecord.Data, CultureInfoHolder.Value);
      this.SetTableData(this.RunDetails, header, s);
      return tableDataRecord;
    }

    /// <summary>
    /// ArrayTransNums and TableData are parallel: the position of a TransNum in the comma list is
    /// its slot in TableData. With ArrayTransNums "3,7", TransNum 5 and a one-entry TableData, 5 is
    /// appended at index 2, and the list is padded with two null entries to a length of 3 before
    /// slot 2 is set.
    /// </summary>
    private void SetTableData(
      AssayRunDetails runDetails,
      ITransformParameterHeader header,
      string data)
    {
      if (!header.TransNum.HasValue)
        throw new ArgumentException("Critical internal error occurred. The method should not be called for a TransformParameter without a TransNum value.");
      this.EnsureRunDetailsUserData();
      byte num = header.TransNum.Value;
      byte[] array = this.GetArrayTransNums(runDetails);
      if (!array.Contains<byte>(num))
      {
        array = Enumerable.ToArray<byte>(Enumerable.Concat<byte>(array, NormeRex.ObjectExtensions.AsArray<byte>(num)));
        this.SetArrayTransNums(runDetails, array);
      }
      int index = Array.IndexOf<byte>(array, num);
      List<string> stringList = new List<string>(runDetails.Assay.UserData.TableData);
      if (stringList.Count <= index)
      {
        string[] collection = new string[index - stringList.Count + 1];
        stringList.AddRange(collection);
      }
      stringList[index] = data;
      runDetails.Assay.UserData.TableData = stringList.ToArray();
    }

    /// <summary>
    /// byte.Parse throws on any entry that is not an integer from 0 to 255. An empty or whitespace
    /// string yields an empty array.
    /// </summary>
    private byte[] GetArrayTransNums(AssayRunDetails runDetails)
    {
      string str1 = runDetails.Assay.ArrayTransNums;
      if (!string.IsNullOrWhiteSpace(str1))
      {
        string str2 = str1;
        char[] separator = new char[1]{ ',' };
        return str2.Split(separator).Select<string, byte>(byte.Parse).ToArray<byte>();
      }
      return Array.Empty<byte>();
    }

    private void SetArrayTransNums(
      AssayRunDetails runDetails,
      IEnumerable<byte> transNums)
    {
      runDetails.Assay.ArrayTransNums = CsvFormatter.ConvertToCsv(transNums, CultureInfoHolder.Value);
    }

    /// <summary>
    /// Properties are matched by header Id. An existing item is updated in place, and a new one is
    /// appended when none matches. The array is reassigned so that the serialised run details see
    /// the change.
    /// </summary>
    private TableDataRecord WritePropertyParameter(
      ITransformParameterHeader header)
    {
      AssayProtocolDataHub.ParameterUpdateContext context = new AssayProtocolDataHub.ParameterUpdateContext();
      context.header = header;
      if (this.hasPendingChanges)
        return null;
      this.EnsureRunDetailsUserData();
      TableDataRecord tableDataRecord = this.headerDataById[context.header.Id];
      List<AssayRunDetailsAssayUserDataItem> list = Enumerable.ToList<AssayRunDetailsAssayUserDataItem>(this.RunDetails.Assay.UserData.Properties);
      AssayRunDetailsAssayUserDataItem data = Enumerable.FirstOrDefault<AssayRunDetailsAssayUserDataItem>(list, new System.Func<AssayRunDetailsAssayUserDataItem, bool>(context.HasSameUserDataId));
      if (data == null)
      {
        data = new AssayRunDetailsAssayUserDataItem()
        {
          Id = context.header.Id
        };
        list.Add(data);
      }
      data.Value = CsvFormatter.EscapeAndConvertToCsv(tableDataRecord.Data, CultureInfoHolder.Value);
      this.RunDetails.Assay.UserData.Properties = list.ToArray();
      return tableDataRecord;
    }

    /// <summary>
    /// Skipped while changes are pending. Unlike parameter writes, this passes false as the second
    /// argument of PushCurrentVersionSettings.
    /// </summary>
    public void UpdateRunDetailsNotes(string notes)
    {
      if (this.hasPendingChanges)
        return;
      this.Log.Debug("Updating run details notes...", LastExceptionHolder.LastException);
      if (this.RunDetails.Assay == null)
        this.RunDetails.Assay = new AssayRunDetailsAssay()
        {
          ArrayTransNums = ""
        };
      if (this.RunDetails.Assay.UserData == null)
        this.RunDetails.Assay.UserData = new AssayRunDetailsAssayUserData();
      if (this.RunDetails.Assay.UserData.RunNotes == null)
        this.RunDetails.Assay.UserData.RunNotes = new AssayRunDetailsAssayUserDataRunNotes();
      this.RunDetails.Assay.UserData.RunNotes.Notes = notes;
      this.State.MarkChanged(false, true, true);
      this.PushCurrentVersionSettings(false, false);
    }

    /// <summary>
    /// uTransformIndex is one-based. Each input matrix of that transform is mapped by name to its
    /// one-based matrix index. Non-plugin configurations, an index out of range and any other
    /// failure all return IntListHolder.Value.
    /// </summary>
    public List<int> GetInputMatrixIndexForTransform(int uTransformIndex)
    {
      try
      {
        AssayProtocolDataHub.MatrixIndexScope scope = new AssayProtocolDataHub.MatrixIndexScope();
        if (this.GetIsPluginMTA())
        {
          scope.analysis = this.GetMTAConfig();
          return Enumerable.ToList<int>(Enumerable.Select<string, int>(Enumerable.Select<NormeRex.Data.Xml.InputMatrix, string>(scope.analysis.Transforms.Transform[uTransformIndex - 1].Matrices.Input, AssayProtocolDataHub.DelegateCache.MatrixNameSelector ?? (AssayProtocolDataHub.DelegateCache.MatrixNameSelector = new System.Func<NormeRex.Data.Xml.InputMatrix, string>(AssayProtocolDataHub.DelegateCache.Callbacks.GetMatrixName))), new System.Func<string, int>(scope.FindMatrixOneBasedIndex)));
        }
        return IntListHolder.Value;
      }
      catch (System.Exception ex)
      {
        this.Log.Error(string.Format("Failed to find matrix index used in transform number: {0}.", uTransformIndex), ex);
        return IntListHolder.Value;
      }
    }

    /// <summary>
    /// Records a new plate layout in RunDetails and then recomputes the dependent transform
    /// parameters and heatmap settings.
    /// </summary>
    private void OnPlateLayoutChanged(
      object sender,
      PlateLayoutChangedEventArgs eventArgs)
    {
      AssayProtocolDataHub.LayoutChangeContext c = new AssayProtocolDataHub.LayoutChangeContext();
      c.eventArgs = eventArgs;
      if (this.hasPendingChanges)
        return;
      this.Log.Debug("Updating run details layout...", LastExceptionHolder.LastException);
      if (this.RunDetails.Assay == null)
        this.RunDetails.Assay = new AssayRunDetailsAssay()
        {
          ArrayTransNums = ""
        };
      if (this.RunDetails.Assay.UserData == null)
        this.RunDetails.Assay.UserData = new AssayRunDetailsAssayUserData();
      if (this.RunDetails.Assay.UserData.Layout == null)
        this.RunDetails.Assay.UserData.Layout = new AssayRunDetailsAssayUserDataLayout();
      AssayRunDetailsAssayUserDataLayout layout = this.RunDetails.Assay.UserData.Layout;
      layout.IsMultipleSpecified = true;
      layout.IsMultiple = this.Parameters.IsMultipleContainerModeAllowed;
      Tuple<NormeRex.Data.Layout.LayoutDetails.BaseLayout, IList<NormeRex.Data.Layout.LayoutDetails.BaseLayout>> assayConfigLayouts = this.Layout.GetAssayConfigLayouts();
      // This sequence uses the position count from the event's containers, whereas
      // ProcessTransformParameters below uses the active container collection.
      UserLayoutType layoutSequence = LayoutDetailsExtensions.ToUserLayoutTypeSequence(c.eventArgs.Layout, c.eventArgs.Containers.NumPositions);
      // User layout ids: "1" for the assay's primary layout, index plus two for an alternate (the
      // first alternate, at index 0, becomes "2"), and a fixed GUID string for any layout that
      // matches neither.
      if (UserLayoutHelpers.BaseLayoutComparer.Equals(c.eventArgs.Layout, assayConfigLayouts.Item1))
      {
        layout.UsersLayoutId = "1";
      }
      else if (assayConfigLayouts.Item2.Contains<NormeRex.Data.Layout.LayoutDetails.BaseLayout>(c.eventArgs.Layout, UserLayoutHelpers.BaseLayoutComparer))
      {
        NormeRex.Data.Layout.LayoutDetails.BaseLayout baseLayout = Enumerable.FirstOrDefault<NormeRex.Data.Layout.LayoutDetails.BaseLayout>(assayConfigLayouts.Item2, new System.Func<NormeRex.Data.Layout.LayoutDetails.BaseLayout, bool>(c.IsSameLayout));
        int num = assayConfigLayouts.Item2.IndexOf(baseLayout);
        layout.UsersLayoutId = (num + 1 + 1).ToString();
      }
      else
        layout.UsersLayoutId = "FCEF2454-17DA-492A-9B1D-69C7742F08B4";
      layout.Type = AssayRunDetailsAssayUserDataLayoutType.User;
      // In multiple-container or rack mode the sequence is stored structurally with empty Data.
      // Otherwise it is flattened to CSV in Data, and UserLayout holds UserLayoutTypeHolder.Value.
      if (layout.IsMultiple || this.Parameters.RackMode)
      {
        layout.UserLayout = layoutSequence;
        layout.Data = "";
      }
      else
      {
        layout.UserLayout = UserLayoutTypeHolder.Value;
        layout.Data = UserLayoutHelpers.ConvertToCsvData(layoutSequence);
      }
      this.ProcessTransformParameters(LayoutDetailsExtensions.ToLayoutSequence(c.eventArgs.Layout, this.Layout.ActiveContainerCollection.NumPositions), this.Layout.ActiveContainerCollection);
      this.HeatmapSettings.AdjustSettings(this.Layout.CurrentLayout, this.Layout.ActiveContainerCollection, -1, -1, false);
      this.State.MarkChanged(false, true, true);
      this.PushCurrentVersionSettings(false, false);
    }
  }
}
