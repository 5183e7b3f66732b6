/*
 * Wraps a parameter entry's details and, whenever the base class signals a value change, passes
 * the current value as text to subscribers of a manually backed event.
 */
using System;
using System.Globalization;
using NormeRex.PlugIns;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Desktop.Analysis.ViewModels.ConfigSections;

namespace ImportWizard
{
	internal sealed class ParamEntryViewModel : ParamViewModelBase
	{
		private EventHandler<EntryParameterChangedEventArgs>	_valueChanged;

		public ParamEntryViewModel(NormeRex.Data.ParamEntryDetails details) : base(details)
		{
		}

		public event EventHandler<EntryParameterChangedEventArgs>	EntryParameterChanged	{add {_valueChanged+=value;} remove {_valueChanged-=value;}	}

		protected override void RaiseValueChanged()
		{
			// The value is formatted with the invariant culture, so the text does not vary with
			// the user's locale settings.
			_valueChanged?.Invoke(this, new EntryParameterChangedEventArgs(Details, Data.ToString(CultureInfo.InvariantCulture)));
		}
	}
}
