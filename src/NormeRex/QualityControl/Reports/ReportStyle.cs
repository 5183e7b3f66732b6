/*
 * Immutable layout options fixed at construction. Only the fixed table formatting flag must be
 * given; page breaks default to off and the arrangement to its enum's default value. The report
 * builder reads the page break flag to decide whether to append a break after each observation. It
 * uses the arrangement to pick that break's sheet name.
 */
using NormeRex.Data.Xml;

namespace NormeRex.QualityControl.Reports
{
   public class ReportStyle
   {
      private readonly bool m_useFixedTableFormatting;
      private readonly bool m_setPageBreaksBetweenObservation;
      private readonly ObservationsArrangement m_observationsArrangement;

      public ReportStyle(bool useFixedTableFormatting, bool setPageBreaksBetweenObservation = false, ObservationsArrangement observationsArrangement = default(ObservationsArrangement))
      {
         this.m_useFixedTableFormatting = useFixedTableFormatting;
         this.m_setPageBreaksBetweenObservation = setPageBreaksBetweenObservation;
         this.m_observationsArrangement = observationsArrangement;
      }

      public bool UseFixedTableFormatting
      {
         get
         {
            return this.m_useFixedTableFormatting;
         }
      }

      public bool SetPageBreaksBetweenObservation
      {
         get
         {
            return this.m_setPageBreaksBetweenObservation;
         }
      }

      public ObservationsArrangement ObservationsArrangement
      {
         get
         {
            return this.m_observationsArrangement;
         }
      }
   }
}
