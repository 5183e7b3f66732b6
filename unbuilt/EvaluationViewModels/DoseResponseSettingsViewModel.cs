/*
 * Edits the dose-response curve settings: a numeric formatting mode with its precision, and a set
 * of sample report label rules. Three formatting choices are fixed in the constructor. Choosing
 * one raises Precision to that choice's minimum if it is lower. Label rules come from a modal
 * editor dialog, and each assignment of Rules rebuilds the summary text shown to the user.
 * CreateEvaluation copies the chosen formatting and a copy of the rules into a new settings
 * evaluation.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Editors;
using NormeRex.PlugIns;
using NormeRex.PlugIns.PropertyGrid;

namespace EvaluationViewModels
{
  internal class DoseResponseSettingsViewModel : EvaluationViewModelBase<DoseResponseCurvesSettingsEvaluation>
  {
    private const string c_decimalPlaces = "Decimal Places";
    private const string c_significantFigures = "Significant Figures";
    private const string c_significantDigitsOfPrecision = "All Significant Digits of Precision";
    private const string c_sampleReportLabelFormatDefault = "(None)";

    public DoseResponseSettingsViewModel()
    {
      // List order sets SelectedFormattingIndex values; only Significant Figures needs a precision
      // of at least 1.
      var rules = new[]
      {
        new FormattingModel(NumericalFormattingType.SignificantDigitsOfPrecision, c_significantDigitsOfPrecision),
        new FormattingModel(NumericalFormattingType.SignificantFigures, c_significantFigures, 1),
        new FormattingModel(NumericalFormattingType.DecimalPlaces, c_decimalPlaces)
      };

      m_formattings = new List<FormattingModel>(rules);
      m_manageSampleLabelsCommand = new RelayCommand(ManageSampleLabelsExecute);
    }

    /// <summary>
    /// Assign through this property rather than the field, because the setter also rebuilds
    /// SampleLabelsSummary.
    /// </summary>
    private ReportLabelRule[] Rules
    {
      get { return m_rules; }
      set 
      {
        m_rules = value;
        UpdateSampleLabelsSummary(); 
      }
    }

    private ReportLabelRule[] m_rules; 
    private readonly List<FormattingModel> m_formattings;

    public IEnumerable<FormattingModel> Formattings
    {
      get { return m_formattings; }
    }

    private FormattingModel m_selectedFormatting;

    public bool IsPrecisionAvailable
    {
      get { return m_selectedFormatting.Type != NumericalFormattingType.DefaultSignificantDigits; }
    }
 
    
    public FormattingModel SelectedFormatting
    {
      get { return m_selectedFormatting; }
      set
      {
        m_selectedFormatting = value;
        RaisePropertyChanged(() => IsPrecisionAvailable);

        // Clamps upward only. For example, precision 0 followed by choosing Significant Figures
        // (minimum 1) becomes 1, while a larger precision is kept.
        if (m_precision < value.PrecisionMinValue)
        {
          // The cast is needed because the field is a byte; the minimums used here are 0 and 1.
          m_precision = (byte) value.PrecisionMinValue;
          RaisePrecisionChanged();
        }

        RaisePropertyChanged(() => SelectedFormatting);
        RaisePropertyChanged(() => SelectedFormattingIndex);
      }
    }

    public int SelectedFormattingIndex
    {
      get { return m_formattings.IndexOf(SelectedFormatting); }
      set
      {
        // Out-of-range indexes are ignored, leaving the selection and precision unchanged.
        if (value < 0 || value >= m_formattings.Count)
        {
          return;
        }

        SelectedFormatting = m_formattings[value];
      }
    }

    private byte m_precision;

    public byte Precision
    {
      get { return m_precision; }
      set
      {
        m_precision = value;
        RaisePrecisionChanged();
      }
    }

    internal void RaisePrecisionChanged()
    {
      RaisePropertyChanged(() => Precision);
    }

    private string m_sampleLabelsSummary;

    public string SampleLabelsSummary
    {
      get { return m_sampleLabelsSummary; }
      set
      {
        m_sampleLabelsSummary = value;
        RaisePropertyChanged(() => SampleLabelsSummary);
      }
    }

    private readonly RelayCommand m_manageSampleLabelsCommand;

    public RelayCommand ManageSampleLabelsCommand
    {
      get { return m_manageSampleLabelsCommand; }
    }

    private void FromResult(NumericalFormatting formatting)
    {
      // Writes the fields directly, so the setter's minimum-precision clamp is not applied. A type
      // that is not in the list leaves the selection null.
      this.m_selectedFormatting = Formattings.FirstOrDefault(x => x.Type == formatting.Type);
      this.m_precision = formatting.Precision;

      RaisePropertyChanged(() => SelectedFormatting);
      RaisePropertyChanged(() => Precision);
    }

    public override void RefreshState()
    {
      base.RefreshState();
      // Precision is announced again after the base refresh so that bound controls re-read it.
      RaisePropertyChanged(() => Precision);
    }

    void ManageSampleLabelsExecute()
    {
      // The rules editor gets its dependency container from the transform context, accessed
      // through IExternalContext.
      var dialog = new SampleReportLabelEditorDialog(Rules, "Condition", "x", false, true)
      {
        Container = ((IExternalContext)Context.TransformContext).Resolve<IDependencyContainer>()
      };

      IDialogSessionManager sessionManager = Context.SessionManager;
      // Without a session manager, DialogSession.Cancelled is used so the using block still has
      // something to dispose.
      using (var session = sessionManager == null ? DialogSession.Cancelled : sessionManager.CreateSession())
      {
        // If the dialog is cancelled or closed, the existing rules and summary stay as they were.
        if (!dialog.ShowDialog().GetValueOrDefault(false))
        {
          return;
        }

        Rules = dialog.GetReportLabelRules().ToArray();
      }
    }

    string ValidateDescription()
    {
      if (!string.IsNullOrEmpty(this.Description))
      {
        return null;
      }
      return "Description cannot be empty.";
    }

    public override DoseResponseCurvesSettingsEvaluation CreateEvaluation()
    {
      DoseResponseCurvesSettingsEvaluation result = base.CreateEvaluation();

      result.NumericalFormatting = new NumericalFormatting
      {
        Type = m_selectedFormatting.Type,
        Precision = m_precision
      };

      // Stores a copy of the array, so later reassignments here do not share it; no rules stays
      // null.
      result.SampleReportLabel = m_rules?.ToArray();
      return result;
    }

    private void UpdateSampleLabelsSummary()
    {
      // Null or empty rules show "(None)". Otherwise the labels form one CSV line joined by the
      // invariant culture's list separator (a comma), e.g. "A,B".
      SampleLabelsSummary = m_rules?.Any() ?? false 
        ? CsvFormatter.ConvertToCsv(m_rules.Select(x => x.Label), CultureInfo.InvariantCulture.TextInfo.ListSeparator) 
        : c_sampleReportLabelFormatDefault;
    }
  }
}
