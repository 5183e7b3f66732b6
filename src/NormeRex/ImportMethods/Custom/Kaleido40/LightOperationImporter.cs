/*
 * Concrete light-operation importer. It names the third channel "Ratio", reads that channel with
 * the plain ratio result parser, and formats it to five decimal places.
 */
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;
using System;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal class LightOperationImporter : LightOperationImporterBase<ILightOperation>
	{
		protected override string RatioChannelName => "Ratio";

		protected override MatrixNumericalFormatting RatioFormatting => new MatrixNumericalFormatting { Type = MatrixNumericalFormattingType.DecimalPlaces, Precision = 5 };

		/// <summary>
		/// The base class compares this with each address's parser to decide which matrices receive
		/// RatioFormatting.
		/// </summary>
		protected override ValueParser RatioParser => Parsers.ResultRatio;

		public LightOperationImporter(ILightOperation definition, PlateDimensions dimensions, int repeats, Version version)
			: base(definition, dimensions, repeats, version) { }
	}
}
