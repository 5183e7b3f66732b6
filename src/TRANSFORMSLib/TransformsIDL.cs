using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace TRANSFORMSLib
{
	/// <summary>
	/// ITransform Interface
	/// </summary>
	// Description : This interface is the one that is used to set the
	// inputs and start the transform. The transform itself delegates
	// to script to do the actual work in OnRun.
	[ComImport()]
	[Guid("42A63B15-EC93-11D4-846C-0050DAE00239")]
	public interface ITransform
	{

		// properties
		[DispId(12)]
		object InputMatrixType
		{
			// A VARIANT, so the matrix type may arrive as any automation type and needs converting
			// before use.
			[DispId(12)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(12)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
		[DispId(19)]
		object Inputs
		{
			[DispId(19)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
			[DispId(19)]
			[param: In]
			[param: MarshalAs(UnmanagedType.IDispatch)]
			set;
		}
		/// <summary>
		/// EvaluationPlate and NumPlatesToEvaluate together pick which plates a run covers, so both
		/// should be set before the transform starts.
		/// </summary>
		[DispId(31)]
		int EvaluationPlate
		{
			[DispId(31)]
			get;
			[DispId(31)]
			[param: In]
			set;
		}
		[DispId(33)]
		int NumPlatesToEvaluate
		{
			[DispId(33)]
			get;
			[DispId(33)]
			[param: In]
			set;
		}
		// Members MantaAutomate calls (the transform's name and table data) and ARSToResultsXML reads (results, configuration text)
		string Name { get; }
		string Results { get; }
		string ConfigurationText { get; }
		void InitTableData(int lNumRows);
		void SetTableData(int lzRow, string bstrRowData);
		void StoreTableData();
	}

	/// <summary>
	/// ITransformCollection Interface
	/// </summary>
	[GuidAttribute("563ADD49-F76D-11D4-847B-0050DAE00239")]
	[ComImport]
	[DefaultMemberAttribute("Item")]
	public interface ITransformCollection : IEnumerable
	{

		/// <summary>
		/// DispId -4 plus the enumerator marshaler is what lets foreach walk the transforms;
		/// without the new declaration the inherited IEnumerable.GetEnumerator would be bound
		/// instead.
		/// </summary>
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, 
			 MarshalTypeRef=typeof(System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler))]
		new System.Collections.IEnumerator GetEnumerator();
		// Members MantaAutomate calls: the number of transforms and a transform by its 1-based number
		int Count { get; }
		object Item(object ElementNo);
	}
}
