/*
 * Keeps the control's Expression in step with its text box and reports edits. Each text change is
 * pushed into Expression, whose setter stores the value only when it differs, then raises
 * PropertyChanged and, after it, ExpressionChanged with the old and new text. Initialize hands the
 * grid, text box and macro bundle to MacroEditorHandler and sets the validation buttons'
 * visibility.
 */
using NormeRex.Macro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Controls {
  #region Delegates

  public delegate void ExpressionChangedDelegate(string oldValue, string newValue);

  #endregion

  /// <summary>
  /// Interaction logic for MacrosEditorControl.xaml
  /// </summary>
  public partial class MacrosEditorControl : UserControl, INotifyPropertyChanged {

    #region Public members

    /// <summary>
    /// Get or set macro expression
    /// </summary>
    public string Expression {
      get { return _expression; }
      set {
        // Captured before SetProperty overwrites the field, so handlers receive the prior text.
        var oldValue = _expression;
        if (SetProperty(ref _expression, value)) {
          if(ExpressionChanged != null) {
            ExpressionChanged(oldValue, _expression);
          }
        }
      }
    }
    private string _expression;

    public bool AllowRegressions { get; set; }

    public bool ExcludeOutliers { get; set; }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public MacrosEditorControl() {
      InitializeComponent();
      // Lets the XAML bindings resolve against this control's own properties.
      DataContext = this;
    }

    #endregion

    #region Public methods

    public void Initialize(IMacroBundle macroBundle, MacroEditorConfiguration macroEditorConfiguration) {
      MacroEditorHandler.Intialize(MacroEditorGrid, ExpressionTextBox, macroBundle);
      if (macroEditorConfiguration != null) {
        // Hidden, unlike Collapsed, keeps the buttons' layout space; a null configuration leaves
        // their visibility untouched.
        ShowSelectedCurveFitButton.Visibility =
        ShowGoodnessOfFitButton.Visibility =
            macroEditorConfiguration.EnableValidation ? Visibility.Visible : Visibility.Hidden;
      }
    }

    #endregion

    #region Event handlers

    private void ExpressionTextBox_TextChanged(object sender, TextChangedEventArgs e) {
      Expression = ExpressionTextBox.Text;
    }

    #endregion

    #region INotifyPropertyChanged implementation

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual bool SetProperty<T>(ref T field, T value) {
      if (!EqualityComparer<T>.Default.Equals(field, value)) {
        field = value;
        OnPropertyChanged("Expression");
        return true;
      }
      else {
        return false;
      }
    }

    protected virtual void OnPropertyChanged(string propertyName) {
      // The local copy means a handler removed between the null check and the call cannot cause a
      // null invocation.
      var handler = PropertyChanged;
      if (handler != null) {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    #endregion

  }
}
