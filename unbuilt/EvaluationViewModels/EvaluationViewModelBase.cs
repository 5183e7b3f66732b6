/*
 * Base editor for a single named, described evaluation expression, with change notification for
 * each field. Whether the expression editor can open depends on the transform context offering
 * variables from the step before the current one. RefreshState recomputes that flag and updates
 * the command's enabled state. The macro editor writes its text back into Expression only on
 * success. CreateEvaluation copies name, description and expression into a new instance of the
 * evaluation type.
 */
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop;
using NormeRex.Desktop.Editors;
using NormeRex.Desktop.Validation;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Macro;
using NormeRex.PlugIns.PropertyGrid;


namespace EvaluationViewModels
{
  /// <summary>
  /// View model. An editor for a single calculated value.
  /// </summary>
  abstract class EvaluationViewModelBase<T> : ValidationViewModel where T : IEvaluation, new()
  {
    protected const string ExpressionPrefix = "Expression: ";
    private string m_name;
    private string m_description;
    private string m_expression;
    private bool m_canManageExpression;
    private readonly IEvaluationContext m_context;
    private readonly RelayCommand m_manageExpressionCommand;
    const string DefaultName = "(Unnamed Evaluation)"; 
    protected IEvaluationContext Context
    {
      get { return m_context; }
    }

    public string Name
    {
      get { return m_name; }
      set
      {
        m_name = value;

        // DisplayName is derived from Name, so it must be announced as well.
        RaisePropertyChanged(() => Name);
        RaisePropertyChanged(() => DisplayName);
      }
    }

    public string DisplayName
    {
      // Falls back from Name to Description, and then to "(Unnamed Evaluation)".
      get { return StringHelpers.GetValueOrDefault(Name, StringHelpers.GetValueOrDefault(Description, DefaultName)); }
    }

    public string Description
    {
      get { return m_description; }
      set
      {
        m_description = value;

        RaisePropertyChanged(() => Description);
        RaisePropertyChanged(() => DisplayName);
      }
    }

    public string Expression
    {
      get { return m_expression; }
      set
      {
        m_expression = value;

        RaisePropertyChanged(() => Expression);
      }
    }

    public virtual string ExpressionTitle
    {
      get { return ExpressionPrefix; }
    }

    public bool CanManageExpression
    {
      get { return m_canManageExpression; }
      private set { m_canManageExpression = value; }
    }

    public RelayCommand ManageExpressionCommand
    {
      get { return m_manageExpressionCommand; }
    }
    

    void UpdateCanManageExpression()
    {
      // The setter is a bare assignment, so the notification and the command refresh follow by
      // hand.
      CanManageExpression = GetCanManageExpression();

      RaisePropertyChanged(() => CanManageExpression);
      m_manageExpressionCommand.RaiseCanExecuteChanged();
    }

    bool GetCanManageExpression()
    {
      // Looks up variables at the transform before the current one; a missing context, a missing
      // list or an empty list all give false.
      return m_context.TransformContext?.GetVariables(m_context.UTransformIndex - 1, true)?.Any() ?? false;
    }

    private void ManageExpressionExecute()
    {
      IMacroEditor editor = m_context.TransformContext.Resolve<IMacroEditor>();

      IDialogSessionManager sessionManager = Context.SessionManager;
      using (var session = sessionManager == null ? DialogSession.Cancelled : sessionManager.CreateSession())
      {
        MacroEditorConfiguration config = new MacroEditorConfiguration(
          "Expression Editor",
          "Please specify the evaluation expression.",
          Expression ?? "", true, false);
        MacroEditorResult result = editor.ShowDialog(config, new TovMacroBundle(Context, true));
        // On failure or cancel, Expression keeps its previous value.
        if (result.Success)
        {
          Expression = result.ArgumentsString;
        }
      }
    }

    string ValidateExpression()
    {
      if (!string.IsNullOrEmpty(this.Expression))
      {
        return null;
      }
      return "Expression cannot be empty.";
    }

    string ValidateName()
    {
      // An empty name passes; otherwise any character outside letters, digits and underscore
      // fails, e.g. "dose_1" passes but "dose 1" fails on the space.
      if (string.IsNullOrEmpty(this.Name) || !Regex.IsMatch(this.Name, "[^a-zA-Z0-9_]"))
      {
        return null;
      }
      return "Name cannot contain invalid characters. Only letters, digits or underscores allowed.";
    }

    private bool CanManageExpressionExecute()
    {
      return this.CanManageExpression;
    }
    
    public virtual void RefreshState()
    {
      this.UpdateCanManageExpression();
    }

    public virtual T CreateEvaluation()
    {
      T evaluation = new T
      {
        Name = string.IsNullOrWhiteSpace(Name) ? null : Name,
        Description = Description,
        Expression = Expression
      };

      return evaluation;
    }
  }
}
