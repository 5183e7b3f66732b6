/*
 * Finds or creates the flag entry in an assay run's user data for a data point reference and wraps
 * it in a toggle. Whole-position references go to the Flagged array, and single-point references
 * go to FlaggedPoints. Lookups take one-based container and matrix numbers, and an entry whose
 * container or matrix is not marked as specified stands for number 1. When no entry matches, a new
 * one is added, so asking for a modifier can change RunDetails even if no state is set afterwards.
 */
namespace ImportWizard
{
	using System.Linq;
	using NormeRex;
	using NormeRex.Data.Pmc;
	using NormeRex.Data.Xml;

	internal class AssayFlagsEditor
	{
		public AssayFlagsEditor(AssayRunDetails runDetails)
		{
			if (runDetails == null)
				throw new System.ArgumentNullException("runDetails");
			RunDetails = runDetails;
		}

		private AssayRunDetails RunDetails
		{
			get;
		}

		/// <summary>
		/// IsPosition chooses the whole-position entry; otherwise the reference is treated as one
		/// point within a position.
		/// </summary>
		public IToggle GetModifier(DataPointReference dataPointReference) =>
			dataPointReference.IsPosition ? PositionFlagModifier(dataPointReference) : PointFlagModifier(dataPointReference);

		private PositionFlagModifier PositionFlagModifier(DataPointReference dataPointReference)
		{
			// Reference indices are zero-based, while stored entries are one-based, so each index
			// is shifted up by one before lookup or creation.
			int containerNumber = dataPointReference.Container + 1;
			int matrixIndex = dataPointReference.Matrix + 1;

			// Example: Container 0 and Matrix 2 become container 1 and matrix 3, which match an
			// entry with no container specified and Matrix 3 specified.
			AssayRunDetailsAssayUserDataPositions positions = PositionsFlag(containerNumber, matrixIndex) ??
				NewPositionsFlag(containerNumber, matrixIndex);

			return new PositionFlagModifier(positions, dataPointReference);
		}

		private PointFlagModifier PointFlagModifier(DataPointReference dataPointReference)
		{
			int containerNumber = dataPointReference.Container + 1;
			int matrixIndex = dataPointReference.Matrix + 1;
			int positionIndex = dataPointReference.Position + 1;

			AssayRunDetailsAssayUserDataPosition point =
				PointFlag(containerNumber, matrixIndex, positionIndex) ??
				NewPointFlag(containerNumber, matrixIndex, positionIndex);

			return new PointFlagModifier(point, dataPointReference);
		}

		private AssayRunDetailsAssayUserDataPositions PositionsFlag(int containerNumber, int matrixIndex)
		{
			AssayRunDetailsAssayUserDataPositions[] flagged = AssayUserData.Flagged;
			if (flagged is null)
				return null;
			// The first matching entry wins. An entry with ContainerSpecified false matches only
			// container 1, and the same rule applies to the matrix.
			return flagged.FirstOrDefault(fp =>
				(fp.ContainerSpecified && fp.Container == containerNumber ||
				!fp.ContainerSpecified && containerNumber == 1) &&
				(fp.MatrixSpecified && fp.Matrix == matrixIndex ||
				!fp.MatrixSpecified && matrixIndex == 1));
		}

		private AssayRunDetailsAssayUserDataPosition PointFlag(int containerNumber, int matrixIndex, int positionIndex)
		{
			AssayRunDetailsAssayUserDataPosition[] flaggedPoints = AssayUserData.FlaggedPoints;
			if (flaggedPoints is null)
				return null;
			return flaggedPoints.FirstOrDefault(fp =>
				(fp.ContainerSpecified && fp.Container == containerNumber ||
				!fp.ContainerSpecified && containerNumber == 1) &&
				(fp.MatrixSpecified && fp.Matrix == matrixIndex ||
				!fp.MatrixSpecified && matrixIndex == 1) &&
				fp.PosId == positionIndex);
		}

		private AssayRunDetailsAssayUserDataPositions NewPositionsFlag(int containerNumber, int matrixIndex)
		{
			AssayRunDetailsAssayUserData userData = AssayUserData;
			// The Specified flags are set only for numbers above 1, so new entries for container
			// or matrix 1 take the same implicit form that the lookup treats as 1.
			var pointsFlag = new AssayRunDetailsAssayUserDataPositions
			{
				Container = containerNumber,
				ContainerSpecified = containerNumber > 1,
				Matrix = matrixIndex,
				MatrixSpecified = matrixIndex > 1,
			};

			AssayRunDetailsAssayUserDataPositions[] flaggedPositions = userData.Flagged;
			// When no Flagged array exists yet, the new entry becomes its only element.
			userData.Flagged = flaggedPositions?.Union(pointsFlag.AsArray()).ToArray() ?? pointsFlag.AsArray();

			return pointsFlag;
		}

		private AssayRunDetailsAssayUserDataPosition NewPointFlag(int containerNumber, int matrixIndex, int position)
		{
			AssayRunDetailsAssayUserData userData = AssayUserData;
			var pointFlag = new AssayRunDetailsAssayUserDataPosition
			{
				Container = containerNumber,
				ContainerSpecified = containerNumber > 1,
				Matrix = matrixIndex,
				MatrixSpecified = matrixIndex > 1,
				PosId = position
			};

			AssayRunDetailsAssayUserDataPosition[] flaggedPoints = userData.FlaggedPoints;
			userData.FlaggedPoints = flaggedPoints?.Union(pointFlag.AsArray()).ToArray() ?? pointFlag.AsArray();

			return pointFlag;
		}

		/// <summary>
		/// Reading this creates a missing Assay and UserData on RunDetails, so every lookup can
		/// leave those objects behind.
		/// </summary>
		private AssayRunDetailsAssayUserData AssayUserData
		{
			get
			{
				AssayRunDetails runDetails = RunDetails;
				if (runDetails.Assay is null)
					runDetails.Assay = new AssayRunDetailsAssay { ArrayTransNums = "" };
				AssayRunDetailsAssay assay = RunDetails.Assay;
				if (assay.UserData is null)
					assay.UserData = new AssayRunDetailsAssayUserData();
				return RunDetails.Assay.UserData;
			}
		}
	}
}
