/*
 * Imports the matrix data COM interfaces: a common data object exposing its wells as a VARIANT, a
 * status base with read, calculated, user and auto-flag statuses, and an indexed collection.
 * Endpoint and kinetic well data extend the status base, adding a single reading or a cycles
 * VARIANT. The status properties are typed by the MANTAENUMSLib enums, so those enums' numeric
 * values are what crosses to COM.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace MATRIXDATALib
{

	/// <summary>
	/// ICommonMatrixData Interface
	/// </summary>
	[Guid("2BF13AB1-E097-11D4-845B-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	public interface ICommonMatrixData
	{
		[DispId(11)]
		object Wells
		{
			// UnmanagedType.Struct marshals the return as a VARIANT, so its contents arrive boxed
			// in an object that the caller must inspect.
			[DispId(11)]
            [return: MarshalAs(UnmanagedType.Struct)]
			get;
		}
	}


	/// 
	/// IStatusesBase
	/// 
	[Guid("C9421E9A-E0CA-11D4-845B-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	public interface IStatusesBase
	{

		// Properties
		[DispId(1)]
		MANTAENUMSLib.READSTATUS ReadStatus
		{
			[DispId(1)]
			get;
			[DispId(1)]
			[param: In]
			set;
		}
		[DispId(2)]
		MANTAENUMSLib.CALCULATEDSTATUS CalculatedStatus
		{
			[DispId(2)]
			get;
			[DispId(2)]
			[param: In]
			set;
		}
		[DispId(3)]
		MANTAENUMSLib.USERSTATUS UserStatus
		{
			[DispId(3)]
			get;
			[DispId(3)]
			[param: In]
			set;
		}
		[DispId(4)]
		MANTAENUMSLib.AUTOFLAGSTATUS AutoFlagStatus
		{
			[DispId(4)]
			get;
			[DispId(4)]
			[param: In]
			set;
		}
	}

	/// <summary>
	/// IEndpointWellData Interface
	/// </summary>
	[Guid("BC195201-E0B7-11D4-845B-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	public interface IEndpointWellData : IStatusesBase
	{
		// properties
		[DispId(10)]
		double Reading
		{
			[DispId(10)]
			get;

			[DispId(10)]
			[param: In]
			set;
		}
	}

	/// <summary>
	/// IKineticWellData Interface
	/// </summary>
	[Guid("BC195208-E0B7-11D4-845B-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	public interface IKineticWellData : IStatusesBase
	{

		// properties
		[DispId(11)]
		object Cycles
		{
			[DispId(11)]
            [return: MarshalAs(UnmanagedType.Struct)]
			get;
		}
	}


	/// <summary>
	///     IMatrixDataCollection Interface
	/// </summary>
	[Guid("2BF13AB5-E097-11D4-845B-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	[DefaultMemberAttribute("Item")]
	public interface IMatrixDataCollection : IEnumerable
	{
		/// <summary>
		/// Dispatch id 0 marks the default member, matching DefaultMember Item. The element number
		/// is passed as a VARIANT, so any boxed value can be given.
		/// </summary>
		[DispId(0)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object Item([In, MarshalAs(UnmanagedType.Struct)]object ElementNo);

		[DispId(1)]
		int Count
		{
			[DispId(1)]
			get;
		}
	}

}
