using System.Windows;
using System.Runtime.CompilerServices;
using NormeRex.Desktop.QualityControl.Wizard;

[assembly:ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

[assembly: InternalsVisibleTo(Constants.QualityControlWizardTestsAssemblyName)]

#if !DEBUG
[assembly: DisableDynamicCode]
#endif
