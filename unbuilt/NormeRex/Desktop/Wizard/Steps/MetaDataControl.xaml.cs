using System.Windows;
using System.Windows.Controls;

using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.DI;

namespace NormeRex.Desktop.Wizard.Steps {
}
