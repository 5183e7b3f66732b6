/*
 * Keeps a set of option combos in step with the data hub's tweak sources in both directions. Any
 * combo change sends the full Id-to-option map to the hub and raises a data change. Hub updates
 * are applied back to the combos under a flag, so they are not echoed to the hub. Listening starts
 * only in SubscribeToPermissions.
 */
#pragma warning disable IDE0019

using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.PlugIns;

namespace ImportWizard
{
	internal class TweakComboViewModel : AssaySectionViewModel, IModelProvider<TweakComboSection>, IConfigSection
	{
		private bool	_ignoreUpdates;
		private readonly TweakComboSection	_model;
		private readonly List<TweakCombo>	_combos=new List<TweakCombo>();

		public TweakComboViewModel(NormeRex.PlugIns.IDependencyContainer dependencyContainer, TweakComboSection model) : base(dependencyContainer, model)
		{
			_model=model;
			foreach(var	combo in model.Combos)
			{
				var	viewModel=new TweakCombo(combo);
				viewModel.SelectedOptionChanged+=RunDetailsTweaksViewModel_OptionChanged;
				_combos.Add(viewModel);
			}
		}

		public IEnumerable<TweakCombo>	Combos
		{
			get	{return _combos;}
		}

		public TweakComboSection	Model
		{
			get	{return _model;}
		}

		public override void SubscribeToPermissions()
		{
			base.SubscribeToPermissions();
			DataHub.TweakSourcesChanged+=DataHub_TweakSourcesChanged;
			// Loads the current sources at once, so the combos match the hub before any change
			// event arrives.
			ApplyTweakSources(DataHub.GetTweakSources());
		}

		private void RunDetailsTweaksViewModel_OptionChanged(object sender, EventArgs e)
		{
			// The flag is set while ApplyTweakSources runs, so values that came from the hub are
			// not sent back to it.
			if(_ignoreUpdates)	return;
			DataHub.UpdateRunDetailsTweakSource(_combos.ToDictionary(i => i.Id, i => i.SelectedOption));
			RaiseDataChanged(false);
		}

		private void DataHub_TweakSourcesChanged(object sender, TweakSourcesChangedEventArgs e)
		{
			ApplyTweakSources(e.Sources);
		}

		private void ApplyTweakSources(Dictionary<string, string> sources)
		{
			_ignoreUpdates=true;
			try
			{
				foreach(TweakCombo combo in _combos)
				{
					// Throws KeyNotFoundException if the sources lack any combo Id; the flag is
					// still cleared below.
					combo.SelectedOption=sources[combo.Id];
				}
			}
			finally
			{
				_ignoreUpdates=false;
			}
		}
	}
}
