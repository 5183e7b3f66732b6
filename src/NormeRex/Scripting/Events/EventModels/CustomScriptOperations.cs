using System;

using NormeRex.Data.Pmc;
using NormeRex.PlugIns.Interfaces;

namespace NormeRex.Scripting.Events.EventModels
{
	/// <summary>
	/// Derives from MarshalByRefObject so scripts in another application domain call it by
	/// reference. Each member only forwards to one of the three injected operation objects.
	/// </summary>
	public class CustomScriptOperations : MarshalByRefObject, ICustomScriptOperations, ICalculateOperation, ICustomGroupOperations, 
		IMeasurementsOperations
	{
		private readonly ICalculateOperation _calculateOperation;

		private readonly ICustomGroupOperations _customGroupOperations;

		private readonly IMeasurementsOperations _measurementsOperations;

		public CustomScriptOperations(ICalculateOperation calculateOperation, ICustomGroupOperations customGroupOperations,
			IMeasurementsOperations measurementsOperations)
		{
			// All three collaborators are required; a null fails here rather than on the first
			// script call.
			_calculateOperation = calculateOperation ?? throw new ArgumentNullException("calculateOperation");
			_customGroupOperations = customGroupOperations ?? throw new ArgumentNullException("customGroupOperations");
			_measurementsOperations = measurementsOperations ?? throw new ArgumentNullException("measurementsOperations");
		}

		/// <summary>
		/// Calculates the assay.
		/// </summary>
		public void Calculate() => _calculateOperation.Calculate();

		/// <summary>
		/// Sets custom button title in Assay Server
		/// </summary>
		/// <param name="title">Custom button title to display</param>
		public void SetCustomButtonTitle(string title) => _customGroupOperations.SetCustomButtonTitle(title);

		/// <summary>
		/// Sets custom scripted group box in Assay Server with given
		/// <paramref name="title"/>.
		/// </summary>
		/// <param name="title">The title of the custom group box to set.</param>
		public void SetCustomGroupTitle(string title) => _customGroupOperations.SetCustomGroupTitle(title);

		/// <summary>
		/// Sets measurements for a specific pads in Assay Server.
		/// </summary>
		/// <param name="containers">Measurements for pads in <see cref="Containers{T}"/> format.</param>
		public void SetMeasurements(Containers<double> containers) =>
		_measurementsOperations.SetMeasurements(containers);

		/// <summary>
		/// Sets measurements for each individual field on a specific pad in Assay Server
		/// </summary>
		/// <param name="fieldContainers">List of field container measurements</param>
		public void SetFieldMeasurements(FieldContainers fieldContainers) =>
		_measurementsOperations.SetFieldMeasurements(fieldContainers);
	}
}
