/*
 * Adds to the generic evaluation editor a curve mode, picked from a fixed list of three, plus a
 * plot flag and an expression title that follows the mode. Picking by index or by item both go
 * through SelectedType. Its setter notifies the index, the title and CanPlot, so bound views
 * refresh together. CreateEvaluation builds the base evaluation and then stamps the mode and the
 * plot flag onto it. CurveEvaluationViewModel fixes the generic parameter to plain
 * CurveEvaluation.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.PropertyGrid;

namespace EvaluationViewModels
{
  internal partial class CurveEvaluationViewModelBase<TCurveEvaluation> : EvaluationViewModelBase<TCurveEvaluation> where TCurveEvaluation : CurveEvaluation, new()
  {
    /// <summary>
    /// Shared by every instance; the order here fixes the indexes that SelectedTypeIndex reads and
    /// writes (Parameter 0, CalculateX 1, CalculateY 2).
    /// </summary>
    private static readonly IList<Selectable<CurveEvaluationType>> s_allTypes = new List<Selectable<CurveEvaluationType>>
    {
      new Selectable<CurveEvaluationType>(CurveEvaluationType.Parameter, "Parameter"),
      new Selectable<CurveEvaluationType>(CurveEvaluationType.CalculateX, "Calculate X"), 
      new Selectable<CurveEvaluationType>(CurveEvaluationType.CalculateY, "Calculate Y")
    };

    private bool m_plot;

    public bool Plot
    {
      get { return this.m_plot; }
      set
      {
        this.m_plot = value;
        this.RaisePropertyChanged(() => this.Plot);
      }
    }

    public IEnumerable<ISelectableBase> Types
    {
      get { return s_allTypes; }
    }

    private Selectable<CurveEvaluationType> m_selectedType;

    public Selectable<CurveEvaluationType> SelectedType
    {
      get { return m_selectedType; }
      private set
      {
        // Compares references, so selecting the same shared item again raises no notifications.
        if (m_selectedType == value)
        {
          return;
        }
        m_selectedType = value;
        RaisePropertyChanged(() => SelectedType);
        RaisePropertyChanged(() => SelectedTypeIndex);
        RaisePropertyChanged(() => ExpressionTitle);
        RaisePropertyChanged(() => CanPlot);
      }
    }

    public int SelectedTypeIndex
    {
      get { return s_allTypes.IndexOf(SelectedType); }
      set
      {
        // Indexes outside 0..2, such as -1 from an empty list selection, are ignored and keep the
        // current mode.
        if (value < 0 || value >= s_allTypes.Count)
        {
          return;
        }

        SelectedType = s_allTypes[value];
      }
    }

    public bool CanPlot
    {
      // Only the two calculate modes allow plotting; views bound to this refresh whenever
      // SelectedType changes.
      get { return SelectedType.Value != CurveEvaluationType.Parameter; }
    }

    public override string ExpressionTitle
    {
      // For example, CalculateX yields "Expression: Y = ", while Parameter yields just
      // "Expression: ".
      get { return ExpressionPrefix + GetPrefix(); }
    }

    private string GetPrefix()
    {
      switch (SelectedType.Value)
      {
        case CurveEvaluationType.CalculateX:
          return "Y = ";

        case CurveEvaluationType.CalculateY:
          return "X = ";
      }

      return "";
    }

    public override TCurveEvaluation CreateEvaluation()
    {
      TCurveEvaluation result = base.CreateEvaluation();

      result.Type = SelectedType.Value;
      // In Parameter mode the stored flag is false even if Plot was left true from another mode.
      result.Plot = CanPlot ? Plot : false;

      return result;
    }
  }

  internal class CurveEvaluationViewModel : CurveEvaluationViewModelBase<CurveEvaluation>
  {
    internal CurveEvaluationViewModel(CurveEvaluation evaluation, IEvaluationContext context)
      : base(evaluation, context)
    {
    }
  }
}
