/*
 * Picks the report element source for an observation set from the output kind in its settings: a
 * table generator or one of three chart types. The chosen source is given the whole observation
 * set. An output value not listed in the switch makes CreateSource throw InvalidOperationException
 * instead of returning null.
 */
using System;

namespace Charts
{
   class ObservationOutputFactory : IEvaluationSourceFactory
   {
      public IReportElementSource CreateSource(ObservationSet evaluatedObservationSettings)
      {
         switch (evaluatedObservationSettings.ObservationSettings.Output)
         {
            case NormeRex.Data.Xml.ObservationOutput.Table:
               return new ObservationTableGenerator(evaluatedObservationSettings);
            case NormeRex.Data.Xml.ObservationOutput.Cusum:
               return new CusumChart(evaluatedObservationSettings);
            case NormeRex.Data.Xml.ObservationOutput.LeveyJennings:
               return new LeveyJenningsChart(evaluatedObservationSettings);
            case NormeRex.Data.Xml.ObservationOutput.ControlChart:
               return new ControlChartReport(evaluatedObservationSettings);
            default:
               throw new InvalidOperationException(string.Format("The specified output type `{0}` is not supported.", evaluatedObservationSettings.ObservationSettings.Output));
         }
      }
   }
}
