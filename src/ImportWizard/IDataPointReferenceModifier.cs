/*
 * Two toggles feed the DataPointFlagToggler base: one for whole positions and one for single
 * points. Each names the index to change, the CSV text field it reads and writes, and its log
 * messages. The point toggle reads and writes the Points text of a point entry. The position
 * toggle uses the Value text of a positions entry.
 */
namespace ImportWizard
{
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;

	internal class PointFlagModifier : DataPointFlagToggler
	{
		public PointFlagModifier(AssayRunDetailsAssayUserDataPosition pointsFlag, DataPointReference dataPointReference) : base(dataPointReference)
		{
			if (pointsFlag == null)
				throw new System.ArgumentNullException("pointsFlag");
			PointsFlag = pointsFlag;
		}

		private AssayRunDetailsAssayUserDataPosition PointsFlag
		{
			get;
		}

		/// <summary>
		/// Uses the reference's point index as given, without the one-based shift applied to
		/// container and matrix.
		/// </summary>
		protected override int GetFlagIndex() => DataPointReference.Point;

		protected override string GetCsvSource() => PointsFlag.Points;

		protected override void SaveCsvText(string value)
		{
			PointsFlag.Points = value;
		}

		protected override string GetStartLogMessage() => "Updating run details flagged points...";

		/// <summary>
		/// Example: Point 3 of position 5 with isFlagged false gives "Point 3 of position 5
		/// unflagged."
		/// </summary>
		protected override string GetEndLogMessage(bool isFlagged) =>
			$"Point {DataPointReference.Point} of position {DataPointReference.Position} {(isFlagged ? "" : "un")}flagged.";
	}

	internal class PositionFlagModifier : DataPointFlagToggler
	{
		public PositionFlagModifier(AssayRunDetailsAssayUserDataPositions positionsFlag, DataPointReference dataPointReference) : base(dataPointReference)
		{
			if (positionsFlag == null)
				throw new System.ArgumentNullException("positionsFlag");
			PositionsFlag = positionsFlag;
		}

		private AssayRunDetailsAssayUserDataPositions PositionsFlag
		{
			get;
		}

		protected override int GetFlagIndex() => DataPointReference.Position;

		protected override string GetCsvSource() => PositionsFlag.Value;

		protected override void SaveCsvText(string value)
		{
			PositionsFlag.Value = value;
		}

		protected override string GetStartLogMessage() => "Updating run details flagged positions...";

		protected override string GetEndLogMessage(bool isFlagged) =>
			$"Position {DataPointReference.Position} {(isFlagged ? "" : "un")}flagged.";
	}
}
