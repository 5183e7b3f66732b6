/*
 * Maps a MatrixContentType to the matching content view model and gives each one the measurements
 * passed to the constructor. A null measurements argument is rejected when the factory is built,
 * not later when Create is called.
 */
using System;
using NormeRex.Data;
using NormeRex.Desktop.Wizard.Steps;

namespace BuildMetadata
{
	internal class MatrixContentFactory
	{
		public MatrixContentFactory(SupportedMeasurements measurements)
		{
			this.measurements = measurements ?? throw new ArgumentNullException(nameof(measurements));
		}

		#region Properties

		private SupportedMeasurements Measurements { get { return this.measurements; } }

		#endregion

		#region Fields

		private readonly SupportedMeasurements measurements;
		#endregion

		/// <summary>
		/// Each call returns a new instance, so repeated calls for the same type do not share
		/// state.
		/// </summary>
		public MatrixContentViewModel Create(MatrixContentType type)
		{
			switch (type)
			{
				case MatrixContentType.Positions:
					return new PositionsMatrixContent(Measurements);
				case MatrixContentType.Columns:
					return new ColumnsMatrixContentViewModel(Measurements);
				case MatrixContentType.Rows:
					return new RowsMatrixContent(Measurements);
				case MatrixContentType.Grid:
					return new GridMatrixContentViewModel(Measurements);
				default:
					// Any other value, including an integer cast to the enum, throws with the
					// value in the message.
					throw new NotSupportedException(string.Format("The {0} type is not supported.", type));
			}
		}
	}
}
