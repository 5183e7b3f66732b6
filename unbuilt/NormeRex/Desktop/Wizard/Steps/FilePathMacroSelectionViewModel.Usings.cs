using System.Runtime.CompilerServices;
using System.Windows;

using GalaSoft.MvvmLight;

using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;
using NormeRex.RichText;

namespace NormeRex.Desktop.Wizard.Steps {
}
