/*
 * Bundles the titre results for one sample type: an integer type code, a title, per-group results,
 * a dilution-measurement fit result and a set colour. All are fixed at construction and exposed
 * read-only.
 */
using System.Collections.Generic;
using NormeRex.CurveFits.Data;
using NormeRex.AnalysisPlugins.Pla;

namespace Pla.Model
{
	class SampleTypeTitreResults
	{
		private readonly int _type;
		private readonly string _title;
		private readonly IEnumerable<SampleGroupTitreResults> _results;
		private readonly FitResult _dilutionMeasurementFitResult;
		private readonly string _setColour;

		public SampleTypeTitreResults(int type, string title, IEnumerable<SampleGroupTitreResults> results, FitResult dilutionMeasurementFitResult, string setColour)
		{
			_type = type;
			_title = title;
			// The sequence reference is stored as given. If it is a deferred query, it runs again
			// on each enumeration of Results.
			_results = results;
			_dilutionMeasurementFitResult = dilutionMeasurementFitResult;
			_setColour = setColour;
		}

		public int Type
		{
			get { return _type; }
		}

		public string Title
		{
			get { return _title; }
		}

		public IEnumerable<SampleGroupTitreResults> Results
		{
			get { return _results; }
		}

		public FitResult DilutionMeasurementFitResult
		{
			get { return _dilutionMeasurementFitResult; }
		}

		public string SetColour
		{
			get { return _setColour; }
		}
	}
}
