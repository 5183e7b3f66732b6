/*
 * Immutable pass, fail or error outcome with an optional summary text. The constructor is private,
 * so instances come only from the three factory methods. Pass lets the summary default to null.
 * Fail and Error require a summary argument but pass it through unchecked, so a null is kept as
 * is.
 */
using System;

namespace NormeRex.QualityControl.Reports
{
   /// <summary>
   /// Encapsulates observation result.
   /// </summary>
   public class ObservationResult
   {
      private readonly ObservationResultType m_type;
      private readonly String m_summary;

      private ObservationResult(ObservationResultType type, String summary)
      {
         this.m_type = type;
         this.m_summary = summary;
      }

      public static ObservationResult Pass(String summary = null)
      {
         return new ObservationResult(ObservationResultType.Pass, summary);
      }

      public static ObservationResult Fail(String summary)
      {
         return new ObservationResult(ObservationResultType.Fail, summary);
      }

      public static ObservationResult Error(String summary)
      {
         return new ObservationResult(ObservationResultType.Error, summary);
      }

      public ObservationResultType Type
      {
         get
         {
            return this.m_type;
         }
      }

      public String Summary
      {
         get
         {
            return this.m_summary;
         }
      }
   }
}
