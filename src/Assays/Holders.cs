using NormeRex.Data.Xml;

namespace Assays
{
	internal static class StringHolder
	{
		/// <summary>No units.</summary>
		internal static readonly string CurrentString = string.Empty;
	}

	internal static class TransformSetHolder
	{
		/// <summary>No units given: a raw matrix takes its settings' units, or its definition's.</summary>
		internal static readonly UnitsProvider TransformSetInstance = null;
	}

	internal static class TimeViewResetter
	{
		/// <summary>With no time view of its own, an output matrix has none.</summary>
		internal static void ResetTimeViewType(ref XAxisTimeViewType? view) => view = null;
	}

	internal sealed class XYBaseCast
	{
		/// <summary>Returns null when settings is null or of another type.</summary>
		internal static XYBase AsXYBase(object settings) => settings as XYBase;
	}

	internal sealed class MultiplexSettingsCast
	{
		/// <summary>Returns null when settings is null or of another type.</summary>
		internal static MultiplexSettings AsMultiplexSettings(object settings) => settings as MultiplexSettings;
	}

	internal sealed class MultiplexSettingsContainerCounter
	{
		/// <summary>The number of containers; none when there is no list.</summary>
		internal static int GetLength(MultiplexSettingsContainer[] containers) => containers?.Length ?? 0;
	}

	internal sealed class TransformSettingsCast
	{
		/// <summary>Returns null when settings is null or of another type.</summary>
		internal static TransformSettingsStandardCurveFitFromLibrary AsTransformSettingsStandardCurveFit(object settings) =>
			settings as TransformSettingsStandardCurveFitFromLibrary;
	}
}
