/*
 * Builds an Xml.Report from a sequence of table data items. For each item it looks up a converter
 * registered in a Unity container for that item's runtime type, and joins the report elements
 * those converters yield in input order. The container is created once by the singleton and filled
 * by ConvertersHelper.RegisterReportConverters. Items with no registered converter are skipped
 * without error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using Unity;

namespace NormeRex.Data.ReportConverter
{
    public class ReportConverter : NormeRex.PlugIns.IReportConverter
    {
        #region Singleton...

        private ReportConverter()
        {
            mContainer = new UnityContainer();

            var cont = ConvertersHelper.RegisterReportConverters(Container);
        }

        public static ReportConverter Instance
        {
            get
            {
                // The instance is created on first access, so every later caller shares it and the
                // same converter container.
                if (mInstance == null)
                {
                    mInstance = new ReportConverter();
                }

                return mInstance;
            }
        }
        private static ReportConverter mInstance;

        #endregion Singleton...

        #region IoC..

        private IUnityContainer Container
        {
            get
            {
                return mContainer;
            }
        }
        private readonly IUnityContainer mContainer;

        #endregion IoC..

        public Xml.Report Convert(IEnumerable<ITableData> items)
        {
            var rep_items = new List<BaseReportElement>();

            foreach (var itm in items)
            {
                // The converter type is closed over the item's runtime type, not its declared
                // type. For example, a ReportElementData item looks up
                // IReportDataConverter<ReportElementData>.
                var rc_type = typeof(IReportDataConverter<>).MakeGenericType(itm.GetType());

                if (Container.IsRegistered(rc_type))
                {
                    // The converter is cast to the non-generic interface so the loosely typed item
                    // can be passed to Convert.
                    var conv = Container.Resolve(rc_type) as IReportDataConverter;

                    rep_items.AddRange(conv.Convert(itm));
                }
            }

            // Only the final element is checked.
            RemoveLastItemIfPageBreak(rep_items);

            var rep = new Xml.Report();
            rep.Items = rep_items.ToArray();

            return rep;
        }

        /// <summary>
        /// Finally we don't need page break at the end
        /// </summary>
        private void RemoveLastItemIfPageBreak(List<BaseReportElement> rep_items)
        {
            // On an empty list, LastOrDefault returns null, so the list is left unchanged.
            if (rep_items.LastOrDefault() as PageBreak != null)
            {
                rep_items.RemoveAt(rep_items.Count - 1);
            }
        }
    }
}
