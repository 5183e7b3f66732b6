using NormeRex.Data.Pmc;
using NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Formatting;

namespace CastHelpers
{
	internal class PassThroughFormatter : ICellValidatorFormatter
	{
		/// <summary>
		/// The private constructor leaves Instance as the only object.
		/// </summary>
		private PassThroughFormatter()
		{
		}

		public static readonly ICellValidatorFormatter Instance = new PassThroughFormatter();

		public bool Validate(DataPointReference address, string value)
		{
			return true;
		}

		public string ToVisual(DataPointReference address, string value)
		{
			return value;
		}

		public string ToData(DataPointReference address, string value)
		{
			return value;
		}
	}
}
