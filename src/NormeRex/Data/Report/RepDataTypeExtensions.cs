/*
 * Classifies replicate data types: only ListY, ListIndexY and ListXY count as lists.
 */
namespace NormeRex.Data.Report
{
	public static class RepDataTypeExtensions
	{
		public static bool IsList( this RepDataType type )
		{
			switch ( type ) {
				case RepDataType.ListY:
				case RepDataType.ListIndexY:
				case RepDataType.ListXY:
					return true;
			}
			return false;
		}
	}
}
