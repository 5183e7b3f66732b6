using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using GalaSoft.MvvmLight;

using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.DI;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Notifications;
using NormeRex.PlugIns.Validation;
using NormeRex.Types;
using NormeRex.UserLayout.Selector;

using DataGrid=System.Windows.Controls.DataGrid;
using DataGridRow=System.Windows.Controls.DataGridRow;
using ListBox=System.Windows.Controls.ListBox;

namespace NormeRex.Desktop.Wizard.Steps {
}
