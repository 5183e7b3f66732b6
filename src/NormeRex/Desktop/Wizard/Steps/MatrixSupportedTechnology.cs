namespace NormeRex.Desktop.Wizard.Steps {
}
