/*
 * Casts an untyped settings object to StandardCurveFitSettings, returning null for any other type.
 */
using NormeRex.Data.Xml;

namespace Assays
{
	internal sealed class CurveFitSettingsCast
	{
		internal static StandardCurveFitSettings AsStandardCurveFitSettings(object settings) => settings as StandardCurveFitSettings;
	}
}
