/*
 * Generates the table data for a curve overlay report item. GeneratePrivate records the container
 * number, validates the report's evaluations, then hands table creation to a
 * CurveOverlayReportBuilder. Any failure on that path is logged and rethrown as a configuration
 * exception that names the item and its id. The empty variant yields one empty chart table under
 * the same id.
 */
using System;
using System.Collections.Generic;

using Charting;
using NormeRex.Analysis.Core.Generators.GeneratorBases;
using NormeRex.Analysis.Transforms;
using NormeRex.Data;
using NormeRex.Data.Analysis;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.CalculationLogging;
using NormeRex.PlugIns.Fitting;
using NormeRex.CurveFits;

namespace NormeRex.Analysis.Core.Generators.CurveOverlayGenerators
{
  public class CurveOverlayGenerator : ReportItemGeneratorBase, IExpressionSettingsHost
  {
    private const string _reportItemDisplayName = "Curve Overlay";
    private readonly ITransformCurveFitFactory _transformCurveFitFactory;
    private readonly IReportConverter _reportConverter;
    private readonly CurveOverlayReport _activeReport;

    public CurveOverlayGenerator(IGeneratorContext generatorContext, ITransformCurveFitFactory transformCurveFitFactory,
      IReportConverter reportConverter, CurveOverlayReport reportCurveOverlay ) 
      : base( generatorContext, reportCurveOverlay, false )
    {
      _transformCurveFitFactory = transformCurveFitFactory ?? throw new ArgumentNullException( nameof( transformCurveFitFactory ) );
      _reportConverter = reportConverter ?? throw new ArgumentNullException( nameof( reportConverter ) );
      _activeReport = reportCurveOverlay ?? throw new ArgumentNullException( nameof( reportCurveOverlay ) );
    }

    private ITransformCurveFitFactory TransformCurveFitFactory => _transformCurveFitFactory;
    private IReportConverter ReportConverter => _reportConverter;

    /// <summary>
    /// The id comes from the report alone, so every container number maps to the same item id.
    /// </summary>
    protected override string GetReportItemId( int zContainerNum ) => _activeReport.Id;

    protected override IEnumerable<ITableData> GeneratePrivate( int zContainerNum )
    {
      this.ZContainerNum = zContainerNum;
      // The builder gets this generator as its host together with the logger and the container
      // number set just above.
      var generator = new CurveOverlayReportBuilder( this, this.TransformCurveFitFactory, this.ReportConverter, _activeReport, Logger, zContainerNum );

      try
      {
        ValidateEvaluations( _activeReport.Evaluations );
        return generator.CreateTableData();
      }
      catch( Exception ex )
      {
        var error = this.LogError( ex.Message );
        
        // The error is logged first, then rethrown with the same message but as a configuration
        // exception tagged with the display name and report id; the original exception is not
        // attached.
        throw new InvalidReportContentConfigurationException( ex.Message ) 
        { 
          ReportElementName = _reportItemDisplayName, ReportElementId = _activeReport.Id 
        };
      }
    }

    protected override IEnumerable<ITableData> GenerateEmptyPrivate( int zContainerNum )
    {
      yield return TableData.CreateEmpty<ChartData>( GetReportItemId( zContainerNum ) );
    }

    private void ValidateEvaluations( IReadOnlyList<IEvaluation> evaluations )
    {
      // Null evaluations fall back to TextValueHolder.TextValue. Any non-empty message text
      // becomes a plain exception, which GeneratePrivate converts.
      string validationMessages = evaluations != null ? evaluations.Validate() : TextValueHolder.TextValue;

      if( string.IsNullOrEmpty( validationMessages ) ) return;

      throw new Exception( validationMessages );
    }
  }
}
