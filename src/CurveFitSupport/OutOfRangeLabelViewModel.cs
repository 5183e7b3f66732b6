/*
 * Backs the out-of-range label editor, holding the enabled flag, label text, expression flag and
 * the choice between a default and a custom limit, and converting between these and a
 * CurveFitOutOfRangeLabel. The panel calls LoadLabel to fill it from the stored label and
 * BuildLabel to produce the label it saves. It also calls GetDisplaySummary and GetValidationError
 * for its summary and validation. Fit parameters, the default limit description and the variables
 * that enable the expression editor are all read from the OutOfRangeFitContext given to the
 * constructor. The limit expression carries a validation rule that applies only while the label is
 * enabled and the custom limit is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.CommandWpf;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.Desktop;
using NormeRex.Desktop.Editors;
using NormeRex.Macro;
using NormeRex.PlugIns.PropertyGrid;

namespace CurveFitSupport
{
    internal class OutOfRangeLabelViewModel : ValidationViewModel
    {
        private readonly OutOfRangeFitContext context;
        private bool isEnabled;
        private string label;
        private bool isExpressionLabel;
        /// <summary>
        /// The two limit-type instances are created once and reused. Selection checks compare
        /// against them by reference, because LimitTypeViewModel has no equality override.
        /// </summary>
        private readonly LimitTypeViewModel defaultLimitType;
        private readonly LimitTypeViewModel customLimitType;
        private readonly IEnumerable<LimitTypeViewModel> limitTypes;
        private LimitTypeViewModel selectedLimitType;
        /// <summary>
        /// CSV text of the fit parameter values. Only UpdateLimitCoefficients sets it, and the
        /// property has no setter.
        /// </summary>
        private string limitCoefficients;
        private string limitExpression;
        private bool canManageExpression;
        private readonly RelayCommand manageExpressionCommand;
        private readonly string enabledText;

        public OutOfRangeLabelViewModel(OutOfRangeFitContext context)
        {
            // Both choices exist before the null check. LimitTypes holds exactly these two,
            // default first and custom second.
            defaultLimitType = new LimitTypeViewModel(LimitType.Default);
            customLimitType = new LimitTypeViewModel(LimitType.Custom) { Description = "Custom" };
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.context = context;
            manageExpressionCommand = new RelayCommand(ManageExpression, CanExecuteManageExpression);
            // ValidateLimitExpression is the only rule on LimitExpression; it returns null when
            // the expression is valid and an error message otherwise.
            base.AddRule(() => LimitExpression, new List<Func<string>>
                                  {
                                      ValidateLimitExpression
                                  });
            limitTypes = new[] { DefaultLimitType, CustomLimitType };
            // For example, NodeName "Upper" gives "Apply label for values upper limit".
            enabledText = "Apply label for values " + context.NodeName.ToLower() + " limit";
        }

        private OutOfRangeFitContext Context
        {
            get
            {
                return context;
            }
        }

        public string EnabledText
        {
            get
            {
                return enabledText;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            set
            {
                Set(ref isEnabled, value, "IsEnabled");
                // The validation rule on LimitExpression depends on IsEnabled, so a change
                // notification for LimitExpression is raised here as well.
                RaisePropertyChanged("LimitExpression");
            }
        }

        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                Set(ref label, value, "Label");
            }
        }

        public bool IsExpressionLabel
        {
            get
            {
                return isExpressionLabel;
            }

            set
            {
                Set(ref isExpressionLabel, value, "IsExpressionLabel");
            }
        }

        private LimitTypeViewModel DefaultLimitType
        {
            get
            {
                return defaultLimitType;
            }
        }

        private LimitTypeViewModel CustomLimitType
        {
            get
            {
                return customLimitType;
            }
        }

        public IEnumerable<LimitTypeViewModel> LimitTypes
        {
            get
            {
                return limitTypes;
            }
        }

        public LimitTypeViewModel SelectedLimitType
        {
            get
            {
                return selectedLimitType;
            }

            set
            {
                Set(ref selectedLimitType, value, "SelectedLimitType");
                // Both the visibility of the expression box and the validity of the expression
                // depend on the selection, so both are notified.
                RaisePropertyChanged("IsLimitExpressionVisible");
                RaisePropertyChanged("LimitExpression");
            }
        }

        public bool IsLimitExpressionVisible
        {
            get
            {
                LimitTypeViewModel selected = SelectedLimitType;
                if (selected == null)
                {
                    return false;
                }

                // True only when the selected item is the custom instance built in the
                // constructor. Another LimitTypeViewModel whose Type is Custom would not match.
                return selected.Equals(CustomLimitType);
            }
        }

        public bool IsLimitCoefficientsToolTipAvailable
        {
            get
            {
                return !string.IsNullOrEmpty(LimitCoefficients);
            }
        }

        public string LimitCoefficients
        {
            get
            {
                return limitCoefficients;
            }
        }

        public string LimitExpression
        {
            get
            {
                return limitExpression;
            }

            set
            {
                Set(ref limitExpression, value, "LimitExpression");
            }
        }

        public bool CanManageExpression
        {
            get
            {
                return canManageExpression;
            }

            // No notification is raised here; UpdateCanManageExpression raises it and refreshes
            // the command after assigning the value.
            private set
            {
                canManageExpression = value;
            }
        }

        public RelayCommand ManageExpressionCommand
        {
            get
            {
                return manageExpressionCommand;
            }
        }

        // Show editor and extract expression from the editor result.
        private void ManageExpression()
        {
            // The editor service is resolved from the transform context on each call. Without a
            // session manager the DialogSessionHolder session is used; otherwise a new session is
            // created. In both cases the dialog runs inside the using block.
            IMacroEditor macroEditor = Context.EvaluationContext.TransformContext.Resolve<IMacroEditor>();
            IDialogSessionManager sessionManager = Context.EvaluationContext.SessionManager;
            IDialogSession session;
            if (sessionManager == null)
            {
                session = DialogSessionHolder.Session;
            }
            else
            {
                session = sessionManager.CreateSession();
            }

            using (session)
            {
                // A null expression is passed as an empty string, so the editor opens blank.
                var editorConfiguration = new MacroEditorConfiguration(
                    "Expression Editor",
                    "Please specify the limit expression.",
                    LimitExpression ?? "",
                    true,
                    false);

                var bundle = new TovMacroBundle(
                    Context.EvaluationContext,
                    true);

                MacroEditorResult editorResult = macroEditor.ShowDialog(editorConfiguration, bundle);
                // Only a successful result replaces the expression; an unsuccessful dialog leaves
                // it unchanged.
                if (editorResult.Success)
                {
                    LimitExpression = editorResult.ArgumentsString;
                }
            }
        }

        private string ValidateLimitExpression()
        {
            // An empty expression is an error only when all three of these hold: the label is
            // enabled, the custom limit is selected, and the expression is null or empty. For
            // example, a disabled label with an empty expression yields null.
            if (!IsEnabled || !IsLimitExpressionVisible || !string.IsNullOrEmpty(LimitExpression))
            {
                return null;
            }
            else
            {
                return "Expression cannot be empty.";
            }
        }

        public void LoadLabel(CurveFitOutOfRangeLabel outOfRangeLabel)
        {
            // Order matters here. IsEnabled and the selected limit type are set before
            // LimitExpression, so its validation rule sees the loaded state. The default
            // description is set before the selection because LimitTypeViewModel raises no change
            // notification of its own.
            IsEnabled = outOfRangeLabel.Enabled;
            Label = outOfRangeLabel.Result;
            IsExpressionLabel = outOfRangeLabel.EvaluateAsExpression;
            UpdateLimitCoefficients();
            UpdateDefaultLimitDescription();
            UpdateSelectedLimitType(outOfRangeLabel);
            LimitExpression = outOfRangeLabel.Limit;
            UpdateCanManageExpression();
        }

        private void UpdateLimitCoefficients()
        {
            ITransformAnalysisContext transformContext = Context.EvaluationContext?.TransformContext;
            // Without a transform context the values come from StringArrayHolder.Parts. Otherwise
            // they are the Value of each fit parameter for this fit method and expression.
            string[] values = transformContext == null
                ? StringArrayHolder.Parts
                : transformContext.GetFitParameters(Context.FitMethod, Context.FitExpression).Select(parameter => parameter.Value).ToArray();
            // No values give an empty string, which also makes IsLimitCoefficientsToolTipAvailable
            // false. Two values give one CSV string formatted with CultureHolder.Culture.
            limitCoefficients = values.Any() ? CsvFormatter.ConvertToCsv(values, CultureHolder.Culture) : "";
            RaisePropertyChanged("LimitCoefficients");
            RaisePropertyChanged("IsLimitCoefficientsToolTipAvailable");
        }

        private void UpdateDefaultLimitDescription()
        {
            DefaultLimitType.Description = Context.GetFitMethodDescription();
        }

        private void UpdateSelectedLimitType(CurveFitOutOfRangeLabel outOfRangeLabel)
        {
            LimitTypeViewModel limitType;
            // A stored limit that is non-empty selects Custom; a null or empty limit selects
            // Default.
            if (!string.IsNullOrEmpty(outOfRangeLabel.Limit))
            {
                limitType = CustomLimitType;
            }
            else
            {
                limitType = DefaultLimitType;
            }

            SelectedLimitType = limitType;
        }

        private void UpdateCanManageExpression()
        {
            CanManageExpression = HasAvailableVariables();
            RaisePropertyChanged("CanManageExpression");
            // CanExecuteManageExpression reads CanManageExpression, so the command must be told to
            // re-query after that value changes.
            ManageExpressionCommand.RaiseCanExecuteChanged();
        }

        private bool HasAvailableVariables()
        {
            // Variables are requested for the index one below UTransformIndex, for example 2 when
            // the index is 3. A missing transform context or an empty result both disable the
            // expression editor.
            IEnumerable<TransformOutputVariable> availableVariables = Context.EvaluationContext.TransformContext?.GetVariables(Context.EvaluationContext.UTransformIndex - 1, true);
            if (availableVariables == null)
            {
                return false;
            }

            return availableVariables.Any();
        }

        public CurveFitOutOfRangeLabel BuildLabel()
        {
            // A Default selection writes EmptyTextHolder.EmptyText as the limit and drops any
            // typed expression. A Custom selection writes LimitExpression as it is.
            var limit = SelectedLimitType == DefaultLimitType
                    ? EmptyTextHolder.EmptyText
                    : LimitExpression;

            var outOfRangeLabel = new CurveFitOutOfRangeLabel
            {
                    Enabled = IsEnabled,
                    Result = Label,
                    EvaluateAsExpression = IsExpressionLabel,
                    Limit = limit
            };

            return outOfRangeLabel;
        }

        public string GetDisplaySummary()
        {
            // Disabled takes precedence over the label text: a disabled label with text still
            // shows "(None)", and an enabled label with no text shows "(Not Specified)".
            if (!IsEnabled)
            {
                return "(None)";
            }
            else if (!string.IsNullOrEmpty(Label))
            {
                return Label;
            }
            else
            {
                return "(Not Specified)";
            }
        }

        // Gets a message as string or null.
        public string GetValidationError()
        {
            // HasErrors and Error come from ValidationViewModel. The message names the node; for
            // example, node "Lower" gives a first line reading Out of range label "Lower" is not
            // valid: followed by the error text.
            if (!HasErrors)
            {
                return null;
            }

            return string.Concat(new[]
                                 {
                                     "Out of range label \"",
                                     Context.NodeName,
                                     "\" is not valid:\r\n",
                                     Error
                                 });
        }

        private bool CanExecuteManageExpression()
        {
            return CanManageExpression;
        }
    }
}
