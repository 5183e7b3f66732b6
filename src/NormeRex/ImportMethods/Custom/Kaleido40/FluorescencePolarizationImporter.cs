/*
 * Turns a fluorescence polarization operation into three matrices per address: the P and S signals
 * and the computed mP value. Each definition is built fresh from the operation's name and id
 * rather than from the base template, and gets the address's window and repeat suffixes.
 * GetParsers yields the three parsers in the same P, S, mP order as the definitions. The channel
 * coordinate stays null here because IsTwoChannel is not overridden.
 */
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;
using System;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	internal class FluorescencePolarizationImporter : PlateOperationImporterBase<fluorescencePolarizationOperation>
	{
		public FluorescencePolarizationImporter(fluorescencePolarizationOperation definition, PlateDimensions dimensions, int repeats, Version version)
			: base(definition, dimensions, repeats, version)
		{ }

		protected override IEnumerable<Matrix> GetMatrixDefinition()
		{
			return Addresses.SelectMany(GetMatrixDefinitionsForAddress);
		}

		/// <summary>
		/// Gets the addresses for all the levels in the P channel and for all channels in S.
		/// Other channels only get the approopriate result matrix.
		/// </summary>
		/// <param name="address">Base address.</param>
		/// <returns>All matrix definitions for given base address.</returns>
		private IEnumerable<Matrix> GetMatrixDefinitionsForAddress(MatrixAddress address)
		{
			// Each of the three matrices gets the same address suffixes. For example, an address
			// with window 2 and no repeat adds " (Window 2)" to the name and "-2" to the id.
			return EnumerateMatrixTypes().Select(m => SetAddress(m, address));
		}

		private IEnumerable<Matrix> EnumerateMatrixTypes()
		{
			yield return CreateMatrix("P", Formatting);
			yield return CreateMatrix("S", Formatting);
			// mP is kept to two decimal places, while P and S use the inherited Formatting.
			yield return CreateMatrix("mP", GetMpFormatting());
		}

		private static MatrixNumericalFormatting GetMpFormatting()
		{
			return new MatrixNumericalFormatting {
				Type = MatrixNumericalFormattingType.DecimalPlaces,
				Precision = 2
			};
		}

		private Matrix CreateMatrix(string channel, MatrixNumericalFormatting formatting)
		{
			// Channel "mP" gives the name "<operation name> (mP)" and an id ending in "-mp".
			var matrix = new Matrix { Name = $"{OperationName} ({channel})", Id = $"{OperationId}-{channel.ToLower()}", NumericalFormatting = formatting };
            // Scan takes precedence over kinetic. Kinetic matrices here are always time kinetics
            // with no axes attached, unlike the base template.
            if (!IsScan) {
                return !IsKinetic ? matrix.Endpoint() : matrix.TimeKinetics();
            }
            return matrix.Scan();
		}

		/// <summary>
		/// The address-derived value parser is not used, so every address gets these same three
		/// parsers.
		/// </summary>
		protected override IEnumerable<MatrixParserBase> GetParsers(ValueParser valueParser)
		{
			yield return CreateMatrixParser(Parsers.Signal1);
			yield return CreateMatrixParser(Parsers.Signal2);
			yield return CreateMatrixParser(Parsers.ResultMP);
		}
	}
}
