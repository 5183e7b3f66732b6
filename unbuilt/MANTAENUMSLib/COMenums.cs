/*
 * Defines status enums exchanged with COM matrix data, and their integer values must match the COM
 * side's values.
 */
namespace MANTAENUMSLib
{
	#region READSTATUS

	/// <summary>
	/// Enumeration READSTATUS
	/// </summary>
	public enum READSTATUS
	{
		READSTATUS_PENDING = 0,
		/// <summary>
		/// Members without an explicit value count up from the previous one, so OK is 1 and
		/// READERROR is 5, and inserting a member shifts every later value.
		/// </summary>
		READSTATUS_OK,
		READSTATUS_OVERFLOW,
		READSTATUS_UNDERFLOW,
		READSTATUS_NOTREAD,
		READSTATUS_READERROR
	}

	#endregion

	#region CALCULATEDSTATUS

	/// <summary>
	/// Enumeration CALCULATEDSTATUS
	/// </summary>
	public enum CALCULATEDSTATUS
	{
		CALCULATEDSTATUS_NOTYET = 0,
		CALCULATEDSTATUS_OK,
		CALCULATEDSTATUS_NORESULT,
		CALCULATEDSTATUS_CANNOT,
		CALCULATEDSTATUS_ERROR,

		// Status of polation calculations
		CALCULATEDSTATUS_POLATION_XGTRANGE,
		/// <summary>
		/// The polation statuses continue the same count: XGTRANGE is 5, XLTRANGE is 6, and so on
		/// up to INANDEXFAIL at 11.
		/// </summary>
		CALCULATEDSTATUS_POLATION_XLTRANGE,
		CALCULATEDSTATUS_POLATION_CANNOTFINDX,
		CALCULATEDSTATUS_POLATION_YGTRANGE,
		CALCULATEDSTATUS_POLATION_YLTRANGE,
		CALCULATEDSTATUS_POLATION_MULTIXWITHINRANGE,
		CALCULATEDSTATUS_POLATION_INANDEXFAIL
	}

	#endregion

	#region USERSTATUS

	/// <summary>
	/// Enumeration USERSTATUS
	/// </summary>
	public enum USERSTATUS
	{
		USERSTATUS_NOTFLAGGED,
		USERSTATUS_HIGHLIGHTED,
		USERSTATUS_USERFLAGGED,
		USERSTATUS_DELETED,
		USERSTATUS_REMOVED
	}

	#endregion

	#region AUTOFLAGSTATUS

	/// <summary>
	/// Enumeration AUTOFLAGSTATUS
	/// </summary>
	public enum AUTOFLAGSTATUS
	{
		/// <summary>
		/// No value is given explicitly, so YES is 0, and a default-initialised AUTOFLAGSTATUS
		/// reads as YES.
		/// </summary>
		AUTOFLAGSTATUS_YES,
		AUTOFLAGSTATUS_NO,
		AUTOFLAGSTATUS_NOTSPECIFIED
	}

	#endregion

}
