using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight;

using NormeRex.Data;
using NormeRex.Data.Cells;
using NormeRex.Data.Import;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Notifications;
using NormeRex.Types;

using Binding = System.Windows.Data.Binding;

namespace NormeRex.Desktop.Wizard.Steps {
}
