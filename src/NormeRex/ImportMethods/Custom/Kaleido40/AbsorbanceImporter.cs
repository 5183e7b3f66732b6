/*
 * Imports absorbance operations through the single-channel plate importer, changing only the
 * numeric formatting of every matrix to three decimal places.
 */
using System;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal class AbsorbanceImporter : SingleChannelEndpointImporter
	{
		protected override MatrixNumericalFormatting Formatting
		{
			// The base constructor reads this while building the matrix template, so it must not
			// depend on fields set by this class.
			get { return new MatrixNumericalFormatting { Type = MatrixNumericalFormattingType.DecimalPlaces, Precision = 3 }; }
		}

		public AbsorbanceImporter(absorbanceOperation op, PlateDimensions dimensions, int repeats, Version version)
			: base(op, dimensions, repeats, version)
		{ }
	}
}
