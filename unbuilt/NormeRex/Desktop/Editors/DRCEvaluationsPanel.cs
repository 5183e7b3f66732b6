/*
 * Edits the dose-response evaluations for one transform, which the binding source holds as
 * serialized "Evaluation" items. Initialize reads the transform index from the settings text. A
 * view model exists only when a context is set and that index is at least 1. Binding or setting a
 * context loads the deserialized items into the view model, and submitting serializes the view
 * model's array back into the binding.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using System.Xml;
using EvaluationViewModels;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
  public class DRCEvaluationsPanel : PanelEditor<IBindingSource<string>, ITransformAnalysisContext>
  {
    /// <summary>
    /// Stays 0 when the settings carry no usable index, which keeps ViewModel null.
    /// </summary>
    private int TransformIndex { get; set; }

    private DoseResponseEvaluationsViewModel ViewModel { get; set; }

    private DoseResponseEvaluationCollectionEditor _editor = new DoseResponseEvaluationCollectionEditor();
    public DRCEvaluationsPanel()
    {
      _container.Editor = _editor;
    }

    protected override void OnSubmit()
    {
      base.OnSubmit();
      SetBindingValue();
      SetSummary();
    }

    public override void Initialize(string settings)
    {
      TransformIndex = GetTransformIndex(settings);
      // The index must be set before RefreshViewModel, which returns early while it is below 1.
      RefreshViewModel();
    }

    private int GetTransformIndex(string data)
    {
      // "TransformIndex=[3]" gives 3, and the closing bracket is optional, so "TransformIndex=[3"
      // gives 3 as well. Text that does not match leaves the group empty, TryParse fails and the
      // result is 0. Digits too large for an int also give 0.
      Match m = Regex.Match(data, "^TransformIndex=\\[(?<index>\\d+)\\]?$");
      int index;
       
      return !int.TryParse(m.Groups["index"]?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) 
        ? 0 
        : index;
    }

    public override void SetExternalContext(IExternalContext context)
    {
      base.SetExternalContext(context);

      RefreshViewModel();

      RefreshEvalutions();
    }

    private void RefreshViewModel()
    {
      // Both a context and an index of at least 1 are required.
      if (Context == null || TransformIndex < 1)
        return;

      EvaluationContext context = new EvaluationContext(this, Context, TransformIndex);
      ViewModel = new DoseResponseEvaluationsViewModel(context);

      _editor.DataContext = ViewModel;
    }

    private void RefreshEvalutions()
    {
      // Without a view model, loading is skipped, but the summary is still reset to empty.
      ViewModel?.LoadEvaluations(GetEvaluations());

      SetSummary();
    }

    protected override void OnBind()
    {
      InitIsReadOnlyBinding();
      RefreshViewModel();

      RefreshEvalutions();
    }

    public override void ClearBinding()
    {
      base.ClearBinding();
      BindingOperations.ClearBinding(this, IsEnabledProperty);
    }

    public override bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
    {
      // ViewModel is null, for example when the transform index is below 1; nothing is validated then.
      errorMessage = ViewModel?.GetValidationError();

      return string.IsNullOrEmpty(errorMessage);
    }

    private void SetSummary()
    {
      _container.Summary = ViewModel != null ? ViewModel.GetCountSummary() : string.Empty;
    }

    private void SetBindingValue()
    {
      // Without a view model nothing is written, so the binding keeps its previous value.
      if (ViewModel == null)
        return;

      // The binding is overwritten on every submit, even when the text is unchanged.
      BindingSource.Value = GetSerializedEvaluations(ViewModel.ToEvaluationArray());
    }

    private string GetSerializedEvaluations(DoseResponseCurvesSettingsEvaluation[] evaluations)
    {
      return MtaSerializer.SerializeItems(evaluations, "Evaluation");
    }

    private DoseResponseCurvesSettingsEvaluation[] GetEvaluations()
    {
      // A null binding source gives null, which is then passed to LoadEvaluations.
      return BindingSource == null 
        ? null 
        : GetEvaluationsDeserializer(BindingSource.Value);
    }

    private DoseResponseCurvesSettingsEvaluation[] GetEvaluationsDeserializer(string data)
    {
      return MtaSerializer.DeserializeItems<DoseResponseCurvesSettingsEvaluation>(data);
    }
  }
}
