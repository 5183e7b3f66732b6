/*
 * Builds a fresh style for each data point. The type comes from an overridable hook, which returns
 * Editable unless a subclass overrides it, and the background comes from the coloring schema.
 */
using NormeRex.Data.Layout;
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.LayoutGrid
{
	public class CommonDataStyleProvider : IStyleProvider
	{
		private readonly ColoringSchema coloringSchema;

		public CommonDataStyleProvider(ColoringSchema coloringSchema)
		{
			this.coloringSchema = coloringSchema;
		}

		private ColoringSchema ColoringSchema => coloringSchema;

		public DataPointStyle GetStyle(DataPointReference dataPointReference)
		{
			DataPointStyle style = new DataPointStyle {
				Type = GetDataPointType(dataPointReference)
			};

			var target = style;
			// Schema keys are one-based, so Position 0 looks up key 1; a null schema or a missing
			// key falls back to white.
			target.BackgroundColor = ColoringSchema?.ContainsKey((uint) (dataPointReference.Position + 1)) == true
				? ColoringSchema[(uint) (dataPointReference.Position + 1)]
				: System.Windows.Media.Colors.White;

			return style;
		}

		protected virtual DataPointType GetDataPointType(DataPointReference dataPointReference)
		{
			return DataPointType.Editable;
		}
	}
}
