using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight;

using NormeRex.Data.Xml;
using NormeRex.PlugIns.DataImport;
using NormeRex.PlugIns.DI;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Notifications;

namespace NormeRex.Desktop.Wizard.Steps {
}
