/*
 * Holds one list of options copied from combo details, with the first option selected. When the
 * selection changes, it notifies both data-binding listeners and SelectedOptionChanged
 * subscribers.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using NormeRex.Desktop.Analysis.Models;

namespace ImportWizard
{
	internal class TweakCombo : ViewModelBase
	{
		private readonly string	_id;
		private readonly string	_label;
		private readonly List<string>	_options=new List<string>();
		private string _selectedOption;
		private EventHandler	_optionChanged;

		public TweakCombo(TweakComboDetails combo)
		{
			_id=combo.Id;
			_label=combo.Label;
			_options.AddRange(combo.Options);
			// The first option starts selected, so an empty option list makes the constructor
			// throw.
			_selectedOption=_options[0];
		}

		public IEnumerable<string>	Options
		{
			get {return _options;}
		}

		public string	Id
		{
			get	{return _id;}
		}

		public string	Label
		{
			get	{return _label;}
		}

		public string	SelectedOption
		{
			get {return _selectedOption;}
			set
			{
				// Assigning the value already held raises nothing, so repeated sets send no extra
				// notifications.
				if(Equals(_selectedOption, value))	return;
				_selectedOption=value;
				RaisePropertyChanged(() => SelectedOption);
				_optionChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler	SelectedOptionChanged	{add {_optionChanged+=value;} remove{_optionChanged-=value;}	}
	}
}
