using System.Windows.Controls;

using GalaSoft.MvvmLight;

using NormeRex.Data.Cells.Readers;

// ReSharper disable ExceptionNotDocumented
namespace NormeRex.Desktop.Wizard.Steps {
}
