/*
 * Keeps a report as one serialized XML string and edits it for scripts. The stored string carries
 * the Report namespace declaration on its root element; the Xml property strips it on read and
 * inserts it on write by text replacement. Each edit deserializes a fresh Report, changes its
 * Items, serializes it back and stores the result, which resyncs the item inserter. Xml or
 * XmlDefaultNamespace must be assigned first, because reading Xml calls Replace on the stored
 * string.
 */
namespace NormeRex.Scripting.Events.EventModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;
    using AppSupport;
    using NormeRex.Data;
    using NormeRex.Data.Xml;
    using NormeRex.PlugIns.Scripts;
    using NormeRex.PlugIns.Scripts.ReportModels;
    using ReportItemBase = NormeRex.PlugIns.Scripts.ReportModels.ReportItemBase;

    public class ReportEventModel : MarshalByRefObject, IReport, IReadOnlyReport
    {
        /// <summary>
        /// Report XML including its xmlns declaration; null until first assigned.
        /// </summary>
        private string _xmlDefaultNamespace;
        private readonly ReportItemInserter _reportItemInserter = new ReportItemInserter();

        public ReportEventModel()
        {
        }

        public string XmlDefaultNamespace
        {
            get
            {
                return _xmlDefaultNamespace;
            }
            set
            {
                _xmlDefaultNamespace = value;
                // Every path that changes the stored XML, the private Report setter included,
                // passes through here, so the inserter gets the latest state.
                _reportItemInserter.SetReport(Report);
            }
        }

        public string Xml
        {
            get
            {
                return GetXmlWithDefaultNamespace();
            }
            set
            {
                // Example: "<Report><A/></Report>" is stored as "<Report
                // xmlns="ns"><A/></Report>", where ns is the XmlRoot namespace of Report.
                XmlDefaultNamespace = SetXmlWithoutDefaultNamespace(value);
            }
        }

        public Report Report
        {
            get
            {
                // Each read builds a new object, so changes to the returned Report have no effect
                // until it is assigned back through the private setter.
                return ModelSerializer.DeserializeString<Report>(_xmlDefaultNamespace);
            }
            private set
            {
                XmlDefaultNamespace = ModelSerializer.SerializeToString(value);
            }
        }

        public T CreateItem<T>(string id = null, string sheetName = null) where T : ReportItemBase, new()
        {
            // The item is only constructed here; it joins the report when passed to AppendItem or
            // InsertItem.
            var item = new T
            {
                Id = id,
                SheetName = sheetName
            };

            return item;
        }

        public void AppendItem(ReportItemBase item)
        {
            var element = item.ToReportXmlElement();
            _reportItemInserter.Add(element);
            // OnReportChanged then rewrites the stored XML, which resyncs the inserter through
            // XmlDefaultNamespace.
            OnReportChanged(new[] { element });
        }

        public void InsertItem(ReportItemBase item, int position)
        {
            var element = item.ToReportXmlElement();
            _reportItemInserter.Insert(element, position);
            OnReportChanged(new[] { element }, position);
        }

        public void AppendXml(string xml)
        {
            IReadOnlyList<BaseReportElementWithId> items = DeserializeItems(xml);

            // XML that holds no BaseReportElementWithId elements leaves the report untouched.
            if (!items.Any())
            {
                return;
            }

            _reportItemInserter.Add(items);
            OnReportChanged(items);
        }

        public void InsertXml(string xml, int position)
        {
            IReadOnlyList<BaseReportElementWithId> items = DeserializeItems(xml);

            if (!items.Any())
            {
                return;
            }

            _reportItemInserter.Insert(items, position);
            OnReportChanged(items, position);
        }

        private void OnReportChanged(IEnumerable<BaseReportElement> newItems)
        {
            var report = Report;
            report.Items = report.Items.Concat(newItems).ToArray();
            Report = report;
        }

        private void OnReportChanged(IEnumerable<BaseReportElement> newItems, int position)
        {
            var report = Report;
            List<BaseReportElement> items = report.Items.ToList();

            // Throws ArgumentOutOfRangeException when position is below 0 or above the item count;
            // a position equal to the count appends.
            items.InsertRange(position, newItems);
            report.Items = items.ToArray();

            Report = report;
        }

        private IReadOnlyList<BaseReportElementWithId> DeserializeItems(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                throw new ArgumentNullException("xml");
            }

            string topLevelElementXml = AddTopLevelElement(xml);
            Report report = DeserializeReport(topLevelElementXml);
            // Only BaseReportElementWithId elements are kept; other element kinds in the fragment
            // are dropped.
            return report.Items.OfType<BaseReportElementWithId>().ToArray();
        }

        private string AddTopLevelElement(string xml)
        {
            // Example: the fragment "<A/>" becomes "<Report xmlns="ns">", a newline, "<A/>", a
            // newline and "</Report>"; the closing tag begins with "</" and so the replacement
            // leaves it alone.
            return SetXmlWithoutDefaultNamespace("<" + typeof(Report).Name + ">" + Environment.NewLine + xml + Environment.NewLine + "</" + typeof(Report).Name + ">");
        }

        private Report DeserializeReport(string xml)
        {
            return ModelSerializer.DeserializeString<Report>(xml);
        }

        private string GetXmlWithDefaultNamespace()
        {
            // Removes the declaration but not the space before it, so "<Report xmlns="ns">" comes
            // back as "<Report >".
            return XmlDefaultNamespace.Replace(GetDefaultNamespace(), "");
        }

        private string SetXmlWithoutDefaultNamespace(string xml)
        {
            string elementBeforeDefaultNamespaceAdded = "<" + typeof(Report).Name;
            string elementAfterDefaultNamespaceAdded = elementBeforeDefaultNamespaceAdded + " " + GetDefaultNamespace();
            return xml.Replace(elementBeforeDefaultNamespaceAdded, elementAfterDefaultNamespaceAdded);
        }

        private static string GetDefaultNamespace()
        {
            return "xmlns=\"" + GetReportNamespace() + "\"";
        }

        private static string GetReportNamespace()
        {
            var rootAttribute = typeof(Report).GetCustomAttribute(typeof(XmlRootAttribute)) as XmlRootAttribute;

            if (rootAttribute == null)
            {
                return string.Empty;
            }

            return rootAttribute.Namespace;
        }
    }
}
