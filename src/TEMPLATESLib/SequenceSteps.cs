namespace TEMPLATESLib
{
	/// <summary>
	/// A template's sequence steps (ITemplate.SequenceSteps): each step names the plate layouts it reads and how often.
	/// ReadingsRunSession adds a step to them (the type library's declaration is not in the repo).
	/// </summary>
	public interface SequenceSteps
	{
		/// <summary>
		/// Adds a step at the end and gives it (a SequenceStep).
		/// </summary>
		object Add();

		int Count
		{
			get ;
		}

		/// <summary>
		/// The steps in order (Manta2Integration's layout converters walk them).
		/// </summary>
		System.Collections.IEnumerator GetEnumerator();
	}
}
