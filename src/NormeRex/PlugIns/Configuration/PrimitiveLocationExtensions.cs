/*
 * Adds Saam, which returns the "SAAM" sub-location of the user MAD Analysis location.
 */
namespace NormeRex.PlugIns.Configuration
{
	public static class PrimitiveLocationExtensions
	{
		public static IPrimitiveLocation Saam(this IUserMADLocation madLocation)
		{
			return madLocation.Analysis["SAAM"];
		}
	}
}
