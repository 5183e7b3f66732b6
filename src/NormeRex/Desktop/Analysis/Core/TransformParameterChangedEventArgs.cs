using NormeRex.Data;
using System;
using NormeRex.Desktop.Analysis.Models;

namespace NormeRex.Desktop.Analysis.Core {

	/// <summary>
	/// Defines event arguments for a transform parameter change.
	/// </summary>
	public class TransformParameterChangedEventArgs : EventArgs {

		/// <summary>
		/// Initializes a new instance of the <see cref="TransformParameterChangedEventArgs"/>
		/// class.
		/// </summary>
		public TransformParameterChangedEventArgs(ITransformParameterHeader header,
			TableDataRecord data, bool resizeReason) {
			// Values are stored as given, and a null header or data is not rejected.
			_header = header;
			Data = data;
			_resizeReason = resizeReason;
		}

		/// <summary>
		/// Gets the header of the changed transform parameter.
		/// </summary>
		public ITransformParameterHeader Header {
			get {
				return _header;
			}
		}
		private readonly ITransformParameterHeader _header;

		/// <summary>
		/// Gets the table data record of the change.
		/// </summary>
		public TableDataRecord Data {
			get {
				return _data;
			}
			// Only the constructor sets the record, so every handler sees the same data.
			private set {
				_data = value;
			}
		}
		private TableDataRecord _data;

		/// <summary>
		/// Gets a value indicating whether the change was caused by a resize.
		/// </summary>
		public bool ResizeReason {
			// True when the parameter changed because of a resize rather than an edit of its
			// value.
			get {
				return _resizeReason;
			}
		}
		private readonly bool _resizeReason;
	}
}
