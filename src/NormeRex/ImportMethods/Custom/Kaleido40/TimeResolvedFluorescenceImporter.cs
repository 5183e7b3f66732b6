using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;
using System;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	/// <summary>
	/// Importer for time-resolved fluorescence (HTRF): as the other light operations, but the ratio of a
	/// two-channel measurement is the HTRF ratio.
	/// </summary>
	internal class TimeResolvedFluorescenceImporter : LightOperationImporterBase<ITimeResolvedFluorescence>
	{
		protected override string RatioChannelName => "HTRF";

		protected override MatrixNumericalFormatting RatioFormatting => new MatrixNumericalFormatting { Type = MatrixNumericalFormattingType.DecimalPlaces, Precision = 5 };

		protected override ValueParser RatioParser => Parsers.ResultHTRFRatio;

		public TimeResolvedFluorescenceImporter(ITimeResolvedFluorescence definition, PlateDimensions dimensions, int repeats, Version version)
			: base(definition, dimensions, repeats, version) { }
	}
}
