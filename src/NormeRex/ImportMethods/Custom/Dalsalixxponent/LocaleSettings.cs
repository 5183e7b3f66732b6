/*
 * Carries the decimal separator LocaleSource builds its parse culture from.
 */
namespace NormeRex.ImportMethods.Custom.Dalsalixxponent
{
	internal class LocaleSettings
	{
		public string DecimalSeparator { get; set; }
	}
}
