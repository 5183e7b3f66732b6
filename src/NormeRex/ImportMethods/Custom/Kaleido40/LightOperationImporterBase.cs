using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.ImportMethods.Custom.Kaleido40.Model;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	/// <summary>
	/// Importer for some specific kind of light measurement - i.e. fluorescence, luminescence and HTRF measurements.
	/// When the measurement is two channel then export contains files for given signals (or results) on each channel
	/// and additional file with the ratio. This class abstracts this behavior and provides appropriate matrix definitions.
	/// </summary>
	/// <typeparam name="T">Type of light operation in the model (i.e. <see cref="ILightOperation"/>.</typeparam>
	internal abstract class LightOperationImporterBase<T> : PlateOperationImporterBase<T>
		where T : class, ILightOperation
	{
		protected abstract string RatioChannelName { get; }

		protected abstract ValueParser RatioParser { get; }

		protected abstract MatrixNumericalFormatting RatioFormatting { get; }

		protected override bool IsTwoChannel => Operation.filter_Module_Settings.emission_Wavelength.Length > 1;

		protected LightOperationImporterBase(T definition, PlateDimensions dimensions, int repeats, Version version)
			: base(definition, dimensions, repeats, version)
		{

		}

		protected override Matrix CreateMatrixDefinition(MatrixAddress address)
		{
			var matrix = SetAddress(GetMatrixDefinitionBase(), address);
            // Formatting is applied after the address so that ratio matrices get the ratio
            // formatting while other channels keep the template formatting.
            return SetFormatting(matrix, address);
		}

		private Matrix SetFormatting(Matrix matrix, MatrixAddress address)
		{
			// Parsers are compared with Equals because each Parsers property returns a new
			// instance, so reference comparison would never match.
			if (GetValueParser(address).Equals(RatioParser)) {
				matrix.NumericalFormatting = RatioFormatting;
			}
			return matrix;
		}

		protected override IEnumerable<int?> EnumerateChannels()
		{
			if (!IsTwoChannel) {
				return GetDefaultRange();
			}
			// Channel 3 is the ratio channel and is enumerated only for Nexus versions, otherwise
			// two-channel measurements produce channels 1 and 2 only.
			return (IsNexusVersion) ? GetRange(3) : GetRange(2);
		}

		protected override IEnumerable<string> EnumerateNameSuffixes(MatrixAddress address)
		{
            // Channel suffix comes first, so a name reads e.g. "Op (Channel 2, Window 1, Repeat
            // 3)".
            return EnumerateChannelSuffixes(address)
                .Concat(base.EnumerateNameSuffixes(address));
		}

        protected override IEnumerable<string> EnumerateIdSuffixes(MatrixAddress address)
        {
            return EnumerateChannelIdSuffixes(address)
                .Concat(base.EnumerateIdSuffixes(address));
        }

        private IEnumerable<string> EnumerateChannelSuffixes(MatrixAddress address)
		{
			if (address.Channel != null) {
				yield return GetChannelNameSuffix((int)address.Channel);
			}
		}

        private IEnumerable<string> EnumerateChannelIdSuffixes(MatrixAddress address)
        {
            if (address.Channel != null) {
                yield return GetChannelIdSuffix((int)address.Channel);
            }
        }

        private string GetChannelNameSuffix(int channel)
        {
            // Channel 3 is named by the ratio channel name instead of a number, e.g. "Ratio"
            // rather than "Channel 3".
            return (channel == 3) ? RatioChannelName : $"Channel {channel}";
        }

        private string GetChannelIdSuffix(int channel)
        {
            // The ratio id uses the lower-cased ratio name, so the id suffix becomes e.g. "-ratio"
            // instead of "-3".
            return (channel == 3) ? RatioChannelName.ToLowerInvariant() : $"{channel}";
        }

		protected override ValueParser GetValueParser(MatrixAddress address)
		{
			switch (address.Channel) {
				case 2: return Parsers.Result2;
				case 3: return RatioParser;
				case 1:
				// A null channel (single-channel operation) falls through to the channel 1 result.
				default: return Parsers.Result1;
			}
		}
	}
}
