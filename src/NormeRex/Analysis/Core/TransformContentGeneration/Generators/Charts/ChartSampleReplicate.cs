/*
 * Holds one replicate's position index, container index and input and output values for charting.
 * The two-argument constructor builds a flagged replicate, with IsFlagged true and both values
 * left at 0.0. The chart sample groups drop flagged replicates before plotting.
 */
namespace NormeRex.Analysis.Core.TransformContentGeneration.Generators.Charts
{
  internal class ChartSampleReplicate
  {
    public bool IsFlagged { get; }

    public int ZPositionIndex { get; }

    public int ZContainerIndex { get; }

    public double InputValue { get; }

    public double OutputValue { get; }

    public ChartSampleReplicate(
      int zPositionIndex,
      int zContainerIndex,
      double inputValue,
      double outputValue)
    {
      this.ZPositionIndex = zPositionIndex;
      this.ZContainerIndex = zContainerIndex;
      this.InputValue = inputValue;
      this.OutputValue = outputValue;
    }

    public ChartSampleReplicate(int zPositionIndex, int zContainerIndex)
    {
      this.IsFlagged = true;
      this.ZPositionIndex = zPositionIndex;
      this.ZContainerIndex = zContainerIndex;
    }
  }
}
