using System;
using System.Collections.Generic;

namespace NormeRex.Desktop.Analysis.Core {

	/// <summary>
	/// Defines event arguments for a change of tweak sources.
	/// </summary>
	public class TweakSourcesChangedEventArgs : EventArgs {

		/// <summary>
		/// Initializes a new instance of the <see cref="TweakSourcesChangedEventArgs"/>
		/// class.
		/// </summary>
		public TweakSourcesChangedEventArgs(Dictionary<string,string> sourceDetails) {
			// The dictionary is kept by reference, so later changes by the sender show through
			// Sources.
			_SourceDetails = sourceDetails;
		}

		/// <summary>
		/// Gets a collection of tweak Sources to be used by a tweak.
		/// </summary>
		public Dictionary<string, string> Sources {
			// Every handler receives the same instance, so one handler's edits are visible to the
			// others.
			get {
				return _SourceDetails;
			}
		}
		private readonly Dictionary<string, string> _SourceDetails;
	}
}
