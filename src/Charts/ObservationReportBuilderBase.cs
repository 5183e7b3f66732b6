/*
 * Builds the report for one observation set. Subclasses supply the output factory, the rule and
 * expression validators and the table element factory. CreateReport first stores the output
 * source's report indexes on the observation set, because the included-observations table reads
 * them back. It then joins the source's elements with the table elements and builds vectors from
 * the same settings. The table elements come from iterators, so they are produced only when
 * ToArray enumerates the union.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.QualityControl;
using NormeRex.QualityControl.Reports;

namespace Charts
{
   /// <summary>
   /// Generates charts and tables for a single observation.
   /// </summary>
   abstract class ObservationReportBuilderBase : IObservationReportProvider
   {
      #region Private fields

      private readonly ObservationSet m_evaluatedObservationSettings;
      private readonly ReportStyle m_style;
      /// <summary>
      /// One vector builder per report builder, reused by each CreateReport call on this instance.
      /// </summary>
      private readonly VectorBuilder m_observationReportVariablesBuilder = new VectorBuilder();

      #endregion

      #region Protected abstract properties

      protected abstract IEvaluationSourceFactory ObservationOutputGeneratorFactory { get; }
      protected abstract ObservationEvaluator RuleValidator { get; }
      protected abstract ExpressionObservationAnalyzer EvaluationValidator { get; }
      protected abstract IReportElementFactory ReportTableGenerator { get; }

      #endregion

      #region Constructor

      /// <summary>
      /// Both arguments are required; a null for either throws ArgumentNullException naming that
      /// parameter.
      /// </summary>
      protected ObservationReportBuilderBase(ObservationSet evaluatedObservationSettings, ReportStyle style)
      {
         if (evaluatedObservationSettings == null)
            throw new ArgumentNullException("evaluatedObservationSettings");

         m_evaluatedObservationSettings = evaluatedObservationSettings;
         m_style = style ?? throw new ArgumentNullException("style");
      }

      #endregion

      #region Protected properties

      protected ObservationSet EvaluatedObservationSettings
      {
         get
         {
            return this.m_evaluatedObservationSettings;
         }
      }

      protected ReportStyle Style
      {
         get
         {
            return this.m_style;
         }
      }

      #endregion

      #region Private properties

      private VectorBuilder VariablesBuilder
      {
         get
         {
            return this.m_observationReportVariablesBuilder;
         }
      }

      #endregion

      #region Public methods

      /// <summary>
      /// Union drops any table element equal to one already produced by the output source. Chart or
      /// source elements come first and table elements, plus an optional page break, follow. The
      /// targetAmplitude argument is used only when building vectors.
      /// </summary>
      public ObservationReport CreateReport(int targetAmplitude)
      {
         var outputGenerator = this.ObservationOutputGeneratorFactory.CreateSource(this.m_evaluatedObservationSettings);
         // Must run before the table elements are enumerated, since CreateTableElements passes
         // ObservationIndices to the included-series table.
         this.m_evaluatedObservationSettings.SetObservationIndices(outputGenerator.GetReportIndexes());
         return ObservationReport.Create(
            this.RuleValidator.GetSummaryResult(),
            outputGenerator.GetReportElements(this.Style).Union(this.CreateReportTableElements()).ToArray(),
            this.m_observationReportVariablesBuilder.BuildVectors(this.m_evaluatedObservationSettings, targetAmplitude).Vectors);
      }

      #endregion

      #region Private methods

      private IEnumerable<BaseReportElement> CreateReportTableElements()
      {
         foreach (var element in this.CreateTableElements())
            yield return element;
         // The page break is yielded after any tables, so it ends this observation's content. It
         // is still emitted when no tables were produced.
         if (this.Style.SetPageBreaksBetweenObservation)
            yield return this.CreatePageBreak();
      }

      private ExcelPageBreak CreatePageBreak()
      {
         return new ExcelPageBreak
         {
            SheetName = this.m_evaluatedObservationSettings.ObservationSettings.GetSheetName(this.Style.ObservationsArrangement)
         };
      }

      private IEnumerable<BaseReportElement> CreateTableElements()
      {
         // Tables appear when the output is Table, or when charts are not shown alone. For
         // example, Cusum output with ShowChartOnly true yields no tables, while Table output
         // ignores ShowChartOnly.
         if (this.m_evaluatedObservationSettings.ObservationSettings.Output == ObservationOutput.Table
             || !this.m_evaluatedObservationSettings.ObservationSettings.ShowChartOnly)
         {
            if (this.m_evaluatedObservationSettings.IncludedObservations.Any())
               yield return this.ReportTableGenerator.CreateSeriesElement(this.m_evaluatedObservationSettings.IncludedObservations, this.m_evaluatedObservationSettings.ObservationIndices);
            if (this.m_evaluatedObservationSettings.ExcludedObservations.Any())
               yield return this.ReportTableGenerator.CreateValuesElement(this.m_evaluatedObservationSettings.ExcludedObservations);
            if (this.RuleValidator.HasRules)
               yield return this.ReportTableGenerator.CreateRowsElement(this.RuleValidator.EvaluateRules());
            if (this.EvaluationValidator.HasEvaluations)
               yield return this.ReportTableGenerator.CreateCellsElement(this.EvaluationValidator.EvaluateAll());
            // The fallback result is added only when there are no rules; when rules exist, their
            // evaluated rows are added instead.
            if (!this.RuleValidator.HasRules && this.RuleValidator.IsValid)
               yield return this.ReportTableGenerator.CreateResultElement(this.RuleValidator.GetFallbackResult());
         }
      }

      #endregion
   }
}
