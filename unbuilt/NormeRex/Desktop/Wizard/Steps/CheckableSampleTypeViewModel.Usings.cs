using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps {
}
