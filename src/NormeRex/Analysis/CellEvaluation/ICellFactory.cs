/*
 * Builds one report cell from a collection of formatted replicates.
 */
namespace NormeRex.Analysis.CellEvaluation
{
  using System.Collections.Generic;

  using NormeRex.Data.Report;

  public interface ICellFactory
  {
    Cell Create( IReadOnlyCollection<FormattedRepContent> replicates );
  }
}
