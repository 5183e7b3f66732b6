using System.Windows;

using GalaSoft.MvvmLight;

using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.DI;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Remote;
using NormeRex.UserLayout.Selector;

namespace NormeRex.Desktop.Wizard.Steps {
}
