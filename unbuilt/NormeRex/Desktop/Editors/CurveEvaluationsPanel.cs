/*
 * Edits the evaluations stored in a curve overlay report, which the binding source holds as a
 * serialized string. On bind, on a new external context or when the context's "Mta" property
 * changes, the report is deserialized and its evaluations are flattened into one list tagged with
 * a curve index: 0 for report-level evaluations and i + 1 for Curves[i]. That list and a matching
 * list of curve choices go into the view model. On submit the steps run in reverse: the view
 * model's evaluations are grouped by index, written into a freshly deserialized report,
 * re-serialized and stored only if the text changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Xml;
using EvaluationViewModels;
using GalaSoft.MvvmLight.Messaging;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
  public class CurveEvaluationsPanel : PanelEditor<IBindingSource<string>, ITransformAnalysisContext>
  {
    /// <summary>
    /// Shown in the container; its DataContext is replaced whenever RefreshViewModel builds a new
    /// view model.
    /// </summary>
    private EvaluationCollectionEditor _editor = new EvaluationCollectionEditor();

    /// <summary>
    /// Stays null until RefreshViewModel runs with a non-null Context, so the refresh and summary
    /// methods check it first.
    /// </summary>
    private CurveSelectionEvaluationsViewModel ViewModel { get; set; }

    public CurveEvaluationsPanel()
    {
      _container.Editor = _editor;
    }

    protected override void OnSubmit()
    {
      base.OnSubmit();
      SetBindingValue();
      SetSummary();
    }

    protected override void HandleContextPropertyChanged(string propertyName)
    {
      // A change to the context's "Mta" property reloads the curve list and evaluations from the
      // binding value.
      if (string.Equals(propertyName, "Mta"))
        RefreshEvalutions();
    }

    private void SetBindingValue()
    {
      // The report is deserialized from the current binding value, so only its evaluations are
      // replaced and its other content is kept.
      CurveOverlayReport data = GetCurveOverlayReport();
      SetCurveEvaluations(data);
      SetLayoutSettings(data);
    }

    private void SetCurveEvaluations(CurveOverlayReport curveOverlay)
    {
      CurveIndexEvaluation[] evaluations = ViewModel.ToEvaluationArray();

      // Returns the evaluations tagged with curveIndex as plain CurveEvaluations, or null rather
      // than an empty array when none match.
      CurveEvaluation[] GetEvals(int curveIndex)
      {
        CurveEvaluation[] evals = evaluations
         .Where(e => e.CurveIndex == curveIndex)
         .Select(GetCurveEvaluation)
         .ToArray();

        return evals.Any() ? evals : null;
      }

      // Index 0 holds report-level evaluations; Curves[2], for example, receives the evaluations
      // tagged 3, mirroring GetEvaluations.
      curveOverlay.Evaluations = GetEvals(0);

      for (int i = 0; curveOverlay.Curves != null && i < curveOverlay.Curves.Length; i++)
        curveOverlay.Curves[i].Evaluations = GetEvals(i + 1);
    }

    private CurveEvaluation GetCurveEvaluation(CurveIndexEvaluation eval)
    {
      // Copying through the CurveEvaluation type produces an object without the CurveIndex tag.
      CurveEvaluation eval2 = new CurveEvaluation();
      ModelExtensions.CopyObjectProperties<CurveEvaluation>(eval, eval2);
      return eval2;
    }

    private CurveOverlayReport GetCurveOverlayReport()
    {
      return GetCurveOverlayReport(BindingSource.Value);
    }

    private CurveOverlayReport GetCurveOverlayReport(string analysisData)
    {
      return MtaSerializer.Deserialize<CurveOverlayReport>(analysisData);
    }

    public override void SetExternalContext(IExternalContext context)
    {
      base.SetExternalContext(context);
      RefreshViewModel();

      // RefreshViewModel must run first, because RefreshEvalutions returns early while ViewModel
      // is null.
      RefreshEvalutions();
    }

    private void RefreshViewModel()
    {
      if (Context == null)
        return;

      // Passes int.MaxValue where the dose-response panel passes its transform index.
      EvaluationContext context = new EvaluationContext(this, Context, int.MaxValue);
      ViewModel = new CurveSelectionEvaluationsViewModel(context);

      _editor.DataContext = ViewModel;
    }

    private void SetLayoutSettings(CurveOverlayReport data)
    {
      string curveLayout = MtaSerializer.Serialize(data, "CurveOverlay");

      // When the serialized text is unchanged, the binding is not written and the summary is not
      // recomputed.
      if (string.Equals(BindingSource.Value, curveLayout))
        return;

      BindingSource.Value = curveLayout;

      SetSummary();
    }

    protected override void OnBind()
    {
      InitIsReadOnlyBinding();
      // The view model is rebuilt before the evaluations reload for the same reason as in
      // SetExternalContext.
      RefreshViewModel();

      RefreshEvalutions();
    }

    private void RefreshEvalutions()
    {
      // The report is parsed again from the binding on every refresh.
      if (BindingSource == null || ViewModel == null)
        return;

      CurveOverlayReport reportDataInfo = GetCurveOverlayReport();

      ViewModel.SetCurves(GetSelectableOptions(reportDataInfo));
      ViewModel.LoadEvaluations(GetEvaluations(reportDataInfo).ToArray());

      SetSummary();
    }

    private IEnumerable<ISelectableBase> GetSelectableOptions(CurveOverlayReport reportData)
    {
      // Position 0 stands for the report level, so option position n lines up with curve index n
      // used in GetEvaluations.
      yield return new Selectable("(All Curves)", null, string.Empty);

      // Curves may be null when the report has no curves element, as in GetEvaluations.
      for (int i = 0; reportData.Curves != null && i < reportData.Curves.Length; i++)
      {
        CurveOverlayReportCurve curve = reportData.Curves[i];
        // An unnamed curve gets a 1-based label; for example, the third unnamed curve is shown as
        // "Curve 3".
        string displayText = string.IsNullOrEmpty(curve.Name)
          ? string.Format("Curve {0}", i + 1)
          : curve.Name;

        yield return new Selectable(displayText, null, string.Empty);
      }
    }

    public override void ClearBinding()
    {
      base.ClearBinding();
      // Also removes the IsEnabled binding that this panel carries.
      BindingOperations.ClearBinding(this, IsEnabledProperty);
    }

    public override bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
    {
      // The arguments are ignored; the value is valid exactly when the view model reports a null
      // or empty error.
      errorMessage = ViewModel.GetValidationError();

      return string.IsNullOrEmpty(errorMessage);
    }

    /// <summary>
    /// Report-level evaluations come first, tagged 0, followed by each curve's evaluations tagged i
    /// + 1, and null arrays count as empty. For example, one top-level evaluation plus two on
    /// Curves[1] gives tags 0, 2, 2.
    /// </summary>
    private static IEnumerable<CurveIndexEvaluation> GetEvaluations(CurveOverlayReport reportData)
    {
      IEnumerable<CurveIndexEvaluation> evaluations = SelectIndexedEvaluations(reportData.Evaluations, 0);
      IEnumerable<CurveIndexEvaluation> curveEval = EmptyIfNull(reportData.Curves)
        .SelectMany((curve, i) => SelectIndexedEvaluations(curve.Evaluations, i + 1));

      return evaluations.Concat(curveEval);
    }

    private static IEnumerable<T> EmptyIfNull<T>(IEnumerable<T> items)
    {
      return items ?? Enumerable.Empty<T>();
    }

    private static CurveIndexEvaluation ToIndexedEvaluation(CurveEvaluation evaluation, int curveIndex)
    {
      CurveIndexEvaluation indexed = new CurveIndexEvaluation();
      ModelExtensions.CopyObjectProperties<CurveEvaluation>(evaluation, indexed);
      indexed.CurveIndex = curveIndex;
      return indexed;
    }

    private void SetSummary()
    {
      // The summary stays empty until a view model exists.
      _container.Summary = ViewModel != null ? ViewModel.GetCountSummary() : string.Empty;
    }

    internal static IEnumerable<CurveIndexEvaluation> SelectIndexedEvaluations(IEnumerable<CurveEvaluation> evaluations, int curveIndex)
    {
      // The projection is lazy, and a null input yields no items.
      return EmptyIfNull(evaluations).Select(e => ToIndexedEvaluation(e, curveIndex));
    }
  }
}
