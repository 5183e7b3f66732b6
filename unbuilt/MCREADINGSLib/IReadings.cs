/*
 * Declares the embedded COM interop interface for the readings collection passed to Import. Its
 * default Item member, DispId 0, takes and returns a VARIANT.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace MCREADINGSLib {
	#region Interfaces
	[ComImport, Guid("55FFF274-0887-11D4-8321-0050DAE00239"), DefaultMember("Item"), TypeIdentifier]
	public interface IReadings : IEnumerable {
		[MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object Item([In, MarshalAs(UnmanagedType.Struct)] object ElementNo);
	}
	#endregion
}
