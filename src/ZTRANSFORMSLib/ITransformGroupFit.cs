/*
 * Imports a COM interface with no IDispatch support that holds group-fit settings: a count of
 * specified concentrations, a per-group concentration indexer, a replicates direction and a
 * replicate count. Because it is IUnknown-based, calls bind by declaration order, not by dispatch
 * id.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZTRANSFORMSLib
{

	/// <summary>
	/// ITransformGroupFit Interface
	/// </summary>
	[Guid("6FF6F0FE-ED10-4330-B31C-2C2E0B759195"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface ITransformGroupFit
	{
		// properties
		[DispId(104)]
		int NumSpecifiedConcs
		{
			[DispId(104)]
			get;
			[DispId(104)]
			[param: In]
			set;
		}

		/// <summary>
		/// IndexerName exposes the indexer as Concs, but C# callers still write obj[group].
		/// </summary>
		[IndexerName("Concs")]
		[DispId(105)]
		double this[[In, MarshalAs(UnmanagedType.I4)] int lGroup]
		{
			[DispId(105)]
			get ;

			[DispId(105)]
			[param: In]
			set ;
		}

		[DispId(108)]
		int RepsDirection
		{
			[DispId(108)]
			get;
			[DispId(108)]
			[param: In]
			set;
		}
		
		[DispId(109)]
		int NumConcReps
		{
			[DispId(109)]
			get;
			[DispId(109)]
			[param: In]
			set;
		}
	}

}
