/*
 * Declares two COM interfaces, each imported by its GUID. IAssayResultVersion holds protocol,
 * calculated data and raw data objects. IAssayResults runs Calculate and returns the latest
 * calculated version and the next uncalculated version. Every object crosses as an IDispatch
 * pointer, so callers receive a plain object and must cast it to the interface they expect.
 */
using System;
using System.Runtime.InteropServices;

namespace MASSDATALib
{

	/// <summary>
	/// IAssayResultVersion Interface
	/// </summary>
	[Guid("4341B8AB-2DE6-11D5-84A2-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	public interface IAssayResultVersion
	{
		// properties
		[DispId(2)]
		object AssayProtocol
		{
			// The getter and setter share the property's dispatch id, so late-bound callers reach
			// both through that one id.
			[DispId(2)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
			get;
			[DispId(2)]
			[param: In]
			[param: MarshalAs(UnmanagedType.IDispatch)]
			set ;
		}
		[DispId(3)]
		object CalculatedData
		{
			[DispId(3)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
			[DispId(3)]
			[param: In]
			[param: MarshalAs(UnmanagedType.IDispatch)]
			set ;
		}
		[DispId(5)]
		object RawData
		{
			[DispId(5)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
			[DispId(5)]
			[param: In]
			[param: MarshalAs(UnmanagedType.IDispatch)]
			set ;
		}
	}


	/// <summary>
	///    IAssayResults Interface
	/// </summary>

	[GuidAttribute("C3E48513-243C-11D5-8499-0050DAE00239")]
	[ComImport]
	public interface IAssayResults
	{

		// functions
		[DispId(3)]
		void Calculate();

		// properties
		[DispId(7)]
		object LatestCalculatedVersion
		{
			[DispId(7)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}
		[DispId(8)]
		object NextUncalculatedVersion
		{
			[DispId(8)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}
	}
}
