/*
 * Hosts a CalibrationDataEditor inside a panel editor and connects it to two string bindings:
 * binding 0 holds the units and binding 1 holds the points XML fragment. OnBind loads both values
 * into the editor and sets the summary; each UpdateSource from the editor writes both values back
 * and refreshes the summary text.
 */
using System;
using System.Windows;
using System.Windows.Data;
using NormeRex.Desktop.Editors;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{
  public class CalibrationDataPanelEditor : PanelEditor<ICompositeBinding, IExternalContext>
  {
    #region Fields.

    private readonly CalibrationDataEditor _cdEditor;

    #endregion

    #region Constructor.
    static CalibrationDataPanelEditor()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(CalibrationDataPanelEditor), new FrameworkPropertyMetadata(typeof(CalibrationDataPanelEditor)));
    }

    public CalibrationDataPanelEditor()
    {
      _cdEditor = new CalibrationDataEditor();
      _container.Editor = _cdEditor;
      // Every change made in the editor is pushed back to the bindings through UpdateValue.
      _cdEditor.UpdateSource += CdEditorOnUpdateSource;

    }

    #endregion

    #region Properties.

    private IBindingSource<string> UnitsSource => BindingSource?.Bindings[0] as IBindingSource<string>;

    private IBindingSource<string> PointsSource => BindingSource?.Bindings[1] as IBindingSource<string>;

    #endregion

    #region EventHandlers.

    private void CdEditorOnUpdateSource(object sender, EventArgs e)
    {
      UpdateValue();
    }

    #endregion

    #region NonPublic Methods.

    private void UpdateValue()
    {
      if (BindingSource == null)
      {
        return;
      }

      // The flag is true only while the two binding values are written.
      _suppressUpdateValue = true;

      UnitsSource.Value = _cdEditor.GetUnits();
      PointsSource.Value = _cdEditor.GetPoints();

      _suppressUpdateValue = false;

      UpdateSummary();

    }

    private void UpdateSummary()
    {
      _container.Summary = _cdEditor.GetPointsSummary();
    }

    #endregion

    #region StandardEditor Members.

    protected override void OnBind()
    {
      InitIsReadOnlyBinding();

      if (BindingSource == null)
      {
        return;
      }

      // Data is loaded into the editor only when a binding source exists; the editor shows it once
      // its template is applied.
      _cdEditor.SetData(UnitsSource.Value, PointsSource.Value);
      UpdateSummary();
    }

    public override void ClearBinding()
    {
      base.ClearBinding();

      BindingOperations.ClearBinding(this, UIElement.IsEnabledProperty);
    }

    #endregion
  }
}
