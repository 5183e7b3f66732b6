using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
	/// <summary>
	/// The interface that provides access parameters, required in the report advice tables.
	/// </summary>
	public interface ITableCondition
	{
		/// <summary>
		/// Gets or sets the index of the source matrix containing a curve fit with <see cref="ValidationType.Fit"/> validation type specified
		/// </summary>
		string MatrixId { get; set; }

		/// <summary>
		/// Gets or sets the type of validation. Identifies the set of parameters available.
		/// </summary>
		ValidationType Type { get; set; }

		/// <summary>
		/// Gets or sets a optional description of the condition.
		/// </summary>
		string Description { get; set; }

		/// <summary>
		/// Gets or sets the additional identification strings for specific validation types (e.g. Evaluation).
		/// </summary>
		string Types { get; set; }

		/// <summary>
		/// Gets or set the expression that is used to calculate advice table columns.
		/// </summary>
		string Expression { get; set; }
	}
}
