using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TEMPLATESLib
{
	/// <summary>
	/// DAZ_IWELLTYPE Enumeration
	/// </summary>
	// Description : This enum is defined in the template object. It relates all
	// of the different types of well types used.
	public enum DAZ_IWELLTYPE
	{
		/// <summary>
		/// Values are fixed by the COM template object; reordering or renumbering them would
		/// misread well types.
		/// </summary>
		DAZ_IWELLTYPE_UNUSED = 0,
		DAZ_IWELLTYPE_STANDARD = 1,
		DAZ_IWELLTYPE_CONTROL = 2,
		DAZ_IWELLTYPE_BLANK = 3,
		DAZ_IWELLTYPE_UNKNOWN = 4,
		DAZ_IWELLTYPE_SPIKE = 5,
		DAZ_IWELLTYPE_USER = 6
	} 

	/// <summary>
	/// IPlateLayout Interface
	/// </summary>
	[Guid("F1E448B9-273E-11D4-834D-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	public interface IPlateLayout : IEnumerable
	{
		// properties
		[DispId(1)]
		int Count
		{
			[DispId(1)]
			get ;
		}

		/// <summary>
		/// IndexerName gives the indexer a COM-visible name so the property maps to
		/// DetailGroupsOfWellType rather than Item.
		/// </summary>
		[IndexerName("DetailGroupsOfWellType")]
		[DispId(13)]
		int this[[In, MarshalAs(UnmanagedType.I4)] int lWellTypeIndex]
		{
			[DispId(13)]
			get ;
		}

		[return: MarshalAs(UnmanagedType.I4)]
		[DispId(14)]
		int get_DetailLowestGroupNumOfType([In, MarshalAs(UnmanagedType.I4)] int lWellTypeIndex);

		/// <summary>
		/// Declared as a method with a get_ prefix so a parameterised property can be called from
		/// C#, which has no named indexed properties.
		/// </summary>
		[DispId(27)]
		bool get_DetailWellIsUsed(int lWellIndex);

		[DispId(39)]
		int DetailUsedWells
		{
			[DispId(39)]
			get ;
		}

		[return: MarshalAs(UnmanagedType.I4)]
		[DispId(43)]
		int get_DetailWellType([In, MarshalAs(UnmanagedType.I4)] int lWellIndex);

		[return: MarshalAs(UnmanagedType.I4)]
		[DispId(44)]
		int get_DetailWellGroup([In, MarshalAs(UnmanagedType.I4)] int lWellIndex);
	}

	/// <summary>
	/// IPlateLayouts Interface
	/// </summary>
	[Guid("F1E448C0-273E-11D4-834D-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	[DefaultMemberAttribute("Item")]
	public interface IPlateLayouts : IEnumerable
	{
		// functions
		[DispId(0)]
        [return: MarshalAs(UnmanagedType.Struct)]
		object Item([In, MarshalAs(UnmanagedType.Struct)]object ElementNo);

		[DispId(1)]
		int Count
		{
			[DispId(1)]
			get ;
		}

		// This needs to be here to get the DispID right.
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, 
			 MarshalTypeRef=typeof(System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler))]
		new System.Collections.IEnumerator GetEnumerator();

		// properties
		[DispId(8)]
		object Template
		{
			[DispId(8)]
			[return: MarshalAs(UnmanagedType.IUnknown)]
			get ;
			[DispId(8)]
			[param: In]
			[param: MarshalAs(UnmanagedType.IUnknown)]
			set ;
		}

		/// <summary>
		/// Adds a plate layout at the end (as ReadingsRunSession builds its template).
		/// </summary>
		void AddItem(object pItem);
	}

	/// <summary>
	/// ITemplate Interface
	/// </summary>
	// Description : This is the one interface that is actually available in the
	// template object. We use it to create PlateLayouts objects that we use to
	// run the transforms. In turn, the PlateLayout object creates PlateLayout
	// objects that it contains. Both PlateLayouts and PlateLayout are collections
	// so they both seem to have ways of indexing as an array as well as enumerating
	// it with the GetEnumerator function.

	[Guid("7C6CDC73-1D0E-11D4-833B-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsDual)]
	[ComImport]
	public interface ITemplate
	{
		// Functions

		[DispId(67)]
		void TruncatePlateLayoutsToRead([In, MarshalAs(UnmanagedType.I4)] int lNumMicroplates);
		/// <summary>
		/// Unlike TruncatePlateLayoutsToRead, the count here has no explicit I4 marshalling and
		/// relies on the default for int.
		/// </summary>
		[DispId(71)]
		void ExtendPlateLayoutsToRead(int lNumMicroplates);

		// Properties

		[DispId(2)]
		int Width
		{
			[DispId(2)]
			get ;

			[DispId(2)]
			[param: In]
			set ;
		}

		[DispId(3)]
		int Height
		{
			[DispId(3)]
			get ;

			[DispId(3)]
			[param: In]
			set ;
		}

		[DispId(14)]
		object SelectedWellTypes
		{
			[DispId(14)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get ;
			[DispId(14)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set ;
		}

		/// <summary>
		/// Typed as PlateLayouts rather than object, so the getter is marshalled as a specific
		/// interface pointer instead of IDispatch.
		/// </summary>
		[DispId(21)]
		PlateLayouts PlateLayouts
		{
            [return: MarshalAs(UnmanagedType.Interface)]
			[DispId(21)]
			get ;
		}
	
		[DispId(40)]
		object PlateLayoutsToRead
		{
			[DispId(40)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get ;
		}
	
		[DispId(45)]
		int NumWells
		{
			[DispId(45)]
			get ;
		}

		[DispId(46)]
		object WellTypesManager
		{
			[DispId(46)]
			[return: MarshalAs(UnmanagedType.IUnknown)]
			get ;
			[DispId(46)]
			[param: In]
			[param: MarshalAs(UnmanagedType.IUnknown)]
			set ;
		}

		/// <summary>
		/// Named SampleIDByNum so it maps to that COM property; valid indexes are bounded by
		/// NumSampleIDs.
		/// </summary>
		[IndexerName("SampleIDByNum")]
		[DispId(60)]
		string this[[In, MarshalAs(UnmanagedType.I4)] int lSampleIDNum]
		{
			[DispId(60)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;

			[DispId(60)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set ;
		}

		[DispId(61)]
		int NumSampleIDs
		{
			[DispId(61)]
			get ;
		}

		// Members ReadingsRunSession calls (the type library's declarations of them are not in the repo)

		/// <summary>
		/// Starts the template afresh with the given number of plate layouts to add.
		/// </summary>
		void Initialise(int lNumPlateLayouts);

		/// <summary>
		/// 0 when every position's well type is one of the selected types of the well types manager, 1 when one is hidden
		/// (not selected), 2 when one is unknown; lBadPos names the position that failed.
		/// </summary>
		int CheckWellTypes(out int lBadPos);

		/// <summary>
		/// Sets the plate layouts to read from the sequence steps: each step's layouts, repeated by its count.
		/// </summary>
		int SetupPlateLayoutsToReadSimple();

		SequenceSteps SequenceSteps
		{
			get ;
		}
	}
}
