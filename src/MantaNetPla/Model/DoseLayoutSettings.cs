/*
 * Holds one dose layout: the replicate count, a replicate direction code, the concentrations and
 * the sample ids. The constructor sets each field once. The arrays are stored and handed back as
 * given, not copied, so a change through either side shows in the other.
 */
namespace MantaNetPla.Model
{
	class DoseLayoutSettings
	{
		readonly int _numDoseReplicates;
		readonly int _doseReplicateDirection;
		readonly double[] _concentrations;
		readonly string[] _sampleIds;

		public DoseLayoutSettings(int numDoseReplicates, int doseReplicateDirection, double[] concentrations, string[] sampleIds)
		{
			_numDoseReplicates = numDoseReplicates;
			_doseReplicateDirection = doseReplicateDirection;
			_concentrations = concentrations;
			_sampleIds = sampleIds;
		}

		public string[] SampleIds
		{
			get
			{
				return _sampleIds;
			}
		}

		public int NumDoseReplicates => _numDoseReplicates;

		public bool IsDoseReplicateDirectionAcross => DoseReplicateDirection == 0;
		public bool IsDoseReplicateDirectionDown => DoseReplicateDirection == 1;
		public int DoseReplicateDirection => _doseReplicateDirection;
		/// <summary>
		/// Only code 0 reads as "Across"; code 1 and any other value give "Down".
		/// </summary>
		public string DoseReplicateDirectionAsString => IsDoseReplicateDirectionAcross ? "Across" : "Down";

		public double[] Concentrations => _concentrations;

		public override string ToString()
		{
			return $"NumDoseReplicates: {NumDoseReplicates}, DoseReplicateDirection: {DoseReplicateDirection}, Concentrations: {string.Join(",", Concentrations)}, SampleIds: {string.Join(",", SampleIds)}";
		}
	}
}
