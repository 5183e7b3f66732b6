namespace NormeRex.Data.Pmc
{
	/// <summary>Describes the location of a flag, it can be used for either positions or points.</summary>
	public class FlagReference : DataPointReference
	{
		private readonly bool mFlagState;

		/// <summary>Creates a new flag for the given position.</summary>
		public FlagReference(int container, int matrix, int position, bool flagState) : base(container, matrix, position)
		{
			mFlagState = flagState;
		}

		/// <summary>Creates a new flag for the given point.</summary>
		public FlagReference(int container, int matrix, int position, int point, bool flagState) : base(container, matrix, position, point)
		{
			mFlagState = flagState;
		}

		/// <summary>The desired flagging state being requested by this flag.</summary>
		public bool FlagState => mFlagState;

		/// <summary>
		/// Builds a flag of the same kind as the reference. A position reference keeps no point
		/// index, so the point is only copied for point references.
		/// </summary>
		public static FlagReference FromReference(DataPointReference reference, bool flagState)
		{
			// ReSharper disable once HeapView.ObjectAllocation.Evident
			return reference.IsPosition ? new FlagReference(reference.Container, reference.Matrix, reference.Position, flagState) : new FlagReference(reference.Container, reference.Matrix, reference.Position, reference.Point, flagState);
		}

		/// <summary>The id of the flagged element (a point's id on the chart), for a point flag.</summary>
		public string PmcElementId { get; set; }

		/// <summary>The vertical value (Y) at which a position flag flags the points of the chart's series.</summary>
		public double Vertical { get; set; }
	}
}
