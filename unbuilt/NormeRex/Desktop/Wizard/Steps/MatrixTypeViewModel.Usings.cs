using NormeRex.PlugIns.Interfaces;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.DI;
using NormeRex.PlugIns.Notifications;
using NormeRex.Types;
using GalaSoft.MvvmLight;
using NormeRex.RichText;

namespace NormeRex.Desktop.Wizard.Steps {
}
