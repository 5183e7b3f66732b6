using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace NormeRex.Security.AuditTrail.Properties
{
	[CompilerGenerated]
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
	}
}
