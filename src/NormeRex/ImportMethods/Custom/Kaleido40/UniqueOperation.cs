using NormeRex.ImportMethods.Custom.Kaleido40.Model;

namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	/// <summary>An operation of the protocol and the number of times it is run.</summary>
	internal class UniqueOperation
	{
		public IOperationBase Operation { get; }

		public int Repeats { get; }

		public UniqueOperation(IOperationBase operation, int repeats)
		{
			Operation = operation;
			Repeats = repeats;
		}
	}
}
