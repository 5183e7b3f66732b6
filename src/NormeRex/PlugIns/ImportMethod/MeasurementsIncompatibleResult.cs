/*
 * Failure result for incompatible measurements that also carries the actual measurements, a method
 * name, and whether the caller can continue.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data;
	using NormeRex.Data.Xml;

	public class MeasurementsIncompatibleResult : ImportResult
	{
		private readonly SupportedMeasurements actualMeasurements;
		private readonly string methodName;
		private readonly bool canContinue;

		public MeasurementsIncompatibleResult(string errorMessage, ImportMethod method, SupportedMeasurements actualMeasurements, string methodName, bool canContinue)
			: base(errorMessage, method)
		{
			this.actualMeasurements = actualMeasurements;
			this.methodName = methodName;
			this.canContinue = canContinue;
		}

		/// <summary>
		/// Rebuilds the same failure with a new CanContinue. The message goes through the string
		/// parameter, so it is converted from RichTextMessage to string and then back to
		/// RichTextMessage in the base.
		/// </summary>
		public MeasurementsIncompatibleResult(MeasurementsIncompatibleResult original, bool canContinue)
			: this(original.ErrorMessage, original.ImportedMethod, original.ActualMeasurements, original.MethodName, canContinue)
		{
		}

		public SupportedMeasurements ActualMeasurements
		{
			get { return this.actualMeasurements; }
		}

		public string MethodName
		{
			get { return this.methodName; }
		}

		public bool CanContinue
		{
			get { return this.canContinue; }
		}
	}
}
