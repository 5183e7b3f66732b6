using System;

using NormeRex.PlugIns.Scripts;
using NormeRex.Scripting.Events.EventModelParameters;

namespace NormeRex.Scripting.Events.EventModels
{
	public class CustomEventIn : OrdinaryScriptIn, ICustomScriptIn
	{
		private readonly IResultsCurrentVersion _currentVersion;

		public CustomEventIn(EventParametersBase parameters)
			: base(parameters)
		{
			_currentVersion = GetCurrentVersion(parameters);
		}

		/// <summary>
		/// Provides the data for the results currently displayed on the NormeRex. 
		/// This information can be used in the logic of the Custom Script when displaying data to the user.
		/// </summary>
		public IResultsCurrentVersion CurrentVersion { get => _currentVersion; }

		private ResultsCurrentVersion GetCurrentVersion(EventParametersBase parameters)
		{
			// With no current results, an empty version object is returned instead of null, so
			// scripts can always read CurrentVersion.
			if (parameters.CurrentResultsData is null)
			{
				return new ResultsCurrentVersion();
			}

			return new ResultsCurrentVersion(parameters.CurrentResultsData.Version, new ReportEventModel
			{
				XmlDefaultNamespace = parameters.CurrentResultsData.Xml
			});
		}
	}
}
