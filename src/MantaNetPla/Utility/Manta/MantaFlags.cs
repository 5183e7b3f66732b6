/*
 * Decides whether a well value counts as flagged. A raw matrix checks the read status and a
 * calculated matrix checks the calculated status. Either kind is also flagged by a user flag or an
 * auto-flag.
 */
namespace MantaNetPla.Utility.Manta
{
	class MantaFlags
	{
		public static bool IsFlagged(MATRIXDATALib.IEndpointWellData ewd, bool isRawMatrix)
		{
			return IsFlagged(ewd as MATRIXDATALib.IStatusesBase, isRawMatrix);
		}

		public static bool IsFlagged(MATRIXDATALib.IStatusesBase status, bool isRawMatrix)
		{
			if (isRawMatrix)
			{
				if (status.ReadStatus != MANTAENUMSLib.READSTATUS.READSTATUS_OK)
				{
					return true;
				}
			}
			else
			{
				if (status.CalculatedStatus != MANTAENUMSLib.CALCULATEDSTATUS.CALCULATEDSTATUS_OK)
				{
					return true;
				}
			}
			if (status.UserStatus != MANTAENUMSLib.USERSTATUS.USERSTATUS_NOTFLAGGED)
			{
				return true;
			}
			if (status.AutoFlagStatus == MANTAENUMSLib.AUTOFLAGSTATUS.AUTOFLAGSTATUS_YES)
			{
				return true;
			}
			return false;
		}
	}
}
