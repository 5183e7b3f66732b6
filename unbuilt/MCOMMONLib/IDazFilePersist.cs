/*
 * Imports a COM interface with no IDispatch support that loads and saves an object by file name.
 * The name is passed as a BSTR, and the interface also exposes a LoadedOK flag.
 */
using System;
using System.Runtime.InteropServices;

namespace MCOMMONLib
{

	/// <summary>
    ///    IDazFilePersist Interface
	/// </summary>
	[Guid("B97D536E-22CC-11D5-8499-0050DAE00239"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
	[ComImport]
	public interface IDazFilePersist
	{
		// functions
		[DispId(1)]
		void FileLoad([In, MarshalAs(UnmanagedType.BStr)]string bstrFileName);
		[DispId(2)]
		void FileSave([In, MarshalAs(UnmanagedType.BStr)]string bstrFileName);

		// properties
		[DispId(8)]
		bool LoadedOK
		{
			[DispId(8)]
			get;
		}
	}
}
