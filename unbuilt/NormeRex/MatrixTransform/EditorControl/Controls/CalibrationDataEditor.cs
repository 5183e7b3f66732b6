/*
 * A WPF templated control for editing a units string and a list of calibration points as X/Y
 * string pairs in a two-column grid. The points live in _points, which is filled from an XML
 * fragment by SetData and read back by GetPoints; the grid, buttons and units box are found in
 * OnApplyTemplate, which also copies _units and _points into them. Each edit, added row, removed
 * row or units change first updates _units or _points, then raises UpdateSource so the host can
 * pull the new values with GetUnits, GetPoints and GetPointsSummary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using NormeRex.Data;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Controls.Grid;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{

  [TemplatePart(Name = "RemoveRowButton", Type = typeof(Button))]
  [TemplatePart(Name = "PasteButton", Type = typeof(Button))]
  [TemplatePart(Name = "PointsGridControl", Type = typeof(GridControl))]
  [TemplatePart(Name = "AddRowButton", Type = typeof(Button))]
  [TemplatePart(Name = "UnitsTextBox", Type = typeof(TextBox))]
  public partial class CalibrationDataEditor : Control
  {
    #region Constants.

    /// <summary>
    /// Bounds row removal: a row is removed only while the grid's RowCount, header row included, is
    /// above this value minus one, so with 3 data rows (RowCount 4) one can still be removed.
    /// </summary>
    private const int MinimumPasteCount = 4;

    #endregion

    #region Fields.

    private GridControl _pointsGridEditor;
    private Button _addRowButton;
    private Button _removeRowButton;
    private Button _pasteButton;
    private TextBox _textBox;
    private string _units;

    /// <summary>
    /// Backing model for the grid; in the grid, data row r maps to Data[r - 1], because row 0 holds
    /// the X/Y headings.
    /// </summary>
    private Calibrators _points = new Calibrators();

    #endregion

    #region Constructor.

    static CalibrationDataEditor()
    {
      // Makes the control look up its default template by its own type, so the named template
      // parts fetched in OnApplyTemplate come from that style.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(CalibrationDataEditor), new FrameworkPropertyMetadata(typeof(CalibrationDataEditor)));

    }

    public CalibrationDataEditor()
    {

    }

    #endregion

    #region Public Methods.

    public string GetUnits()
    {
      return _units;
    }

    /// <summary>
    /// Returns only the Data elements, without the Calibrators root: everything from the first
    /// "&lt;Data" up to the closing root tag, which is the form BuildCalibratorsString wraps back
    /// up in SetData.
    /// </summary>
    public string GetPoints()
    {
      var pointsString = ModelSerializer.SerializeToString(_points);
      var start = pointsString.IndexOf("<Data");
      var end = pointsString.IndexOf("</Calibrators>");
      return pointsString.Substring(start, end - start);
    }

    public string GetPointsSummary()
    {
      const string separator = " ";
      // Gives, for example, "(1;2) (3;4)" for two points, using Data.ToString.
      return string.Join(separator, _points.Data.Select(p => p.ToString()));
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      #region Points Grid Editor.

      // Handlers are detached from the parts of any earlier template before the new parts are
      // fetched, so a re-applied template does not leave events wired to old controls.
      if (_pointsGridEditor != null)
      {

        _pointsGridEditor.CurrentCellEditingComplete -= CellEdited;
        _pointsGridEditor.CurrentCellPreviewKeyDown -= OnCurrentCellKeyDown;
      }

      _pointsGridEditor = GetTemplateChild("PointsGridControl") as GridControl;
      if (_pointsGridEditor != null)
      {
        _pointsGridEditor.CurrentCellEditingComplete += CellEdited;
        _pointsGridEditor.CurrentCellPreviewKeyDown += OnCurrentCellKeyDown;
      }

      // The grid is configured and filled from _points every time a template is applied, which is
      // when data set earlier by SetData first appears.
      SetGridSettings();

      UpdateGrid();

      #endregion

      #region Add Row Button.

      if (_addRowButton != null)
      {
        _addRowButton.Click -= AddButtonOnClick;
      }

      _addRowButton = GetTemplateChild("AddRowButton") as Button;
      if (_addRowButton != null)
      {
        _addRowButton.Click += AddButtonOnClick;
      }

      #endregion

      #region Remove Data Point.

      if (_removeRowButton != null)
      {
        _removeRowButton.Click -= RemoveButtonOnClick;
      }

      _removeRowButton = GetTemplateChild("RemoveRowButton") as Button;
      if (_removeRowButton != null)
      {
        _removeRowButton.Click += RemoveButtonOnClick;
      }

      #endregion

      #region Paste Button.

      if (_pasteButton != null)
      {
        _pasteButton.Click -= PasteButtonOnClick;
      }

      _pasteButton = GetTemplateChild("PasteButton") as Button;
      if (_pasteButton != null)
      {
        _pasteButton.Click += PasteButtonOnClick;
      }

      #endregion

      #region Units TextBox.

      if (_textBox != null)
      {
        _textBox.TextChanged -= UnitsBoxTextChanged;
      }

      _textBox = GetTemplateChild("UnitsTextBox") as TextBox;
      if (_textBox != null)
      {
        _textBox.TextChanged += UnitsBoxTextChanged;
      }

      // Runs after TextChanged is attached, so copying _units into the box can fire
      // UnitsBoxTextChanged and raise UpdateSource.
      UpdateUnitsTextBox();

      #endregion

    }

    private void OnCurrentCellKeyDown(object sender, GridCellKeyEventArgs args)
    {
      // On the last row, Enter, Down and PageDown are cancelled, and the cell is left and
      // re-entered, so the current cell stays on the last row.
      if (args.Key == Key.Enter || args.Key == Key.Down || args.Key == Key.PageDown)
      {
        if (_pointsGridEditor.CurrentCell.RowIndex == _pointsGridEditor.Model.RowCount - 1)
        {
          _pointsGridEditor.CurrentCell.MoveUp(1);
          _pointsGridEditor.CurrentCell.MoveDown(1);
          args.Cancel = true;
        }
      }
    }

    private void SetGridSettings()
    {
      _pointsGridEditor.Model.Options.ExcelLikeCurrentCell = true;
      _pointsGridEditor.Model.Options.ExcelLikeSelectionFrame = true;
      _pointsGridEditor.Model.Options.ExcelLikeTabNavigation = true;
      _pointsGridEditor.Model.Options.EnterKeyBehaviour = EnterKeyBehaviour.MoveActiveCellDown;

      // Allows selection of the read only cells.
      _pointsGridEditor.Model.Options.AllowSelection = GridSelectionFlags.Cell | GridSelectionFlags.Keyboard;
      _pointsGridEditor.Model.Options.AllowTextSelectionOnReadOnly = true;

      _pointsGridEditor.Model.Options.WrapCell = true;
      _pointsGridEditor.Model.Options.WrapCellBehavior = GridWrapCellBehavior.Position;

    }

    /// <summary>
    /// Copies the committed cell text back into the model: column 0 writes X and any other column
    /// writes Y, and grid row r maps to Data[r - 1].
    /// </summary>
    private void CellEdited(object sender, SyncfusionRoutedEventArgs args)
    {
      var row = _pointsGridEditor.CurrentCell.RowIndex;
      var col = _pointsGridEditor.CurrentCell.ColumnIndex;

      var value = _pointsGridEditor.Model[row, col].CellValue;

      if (col == 0)
      {
        _points.Data[row - 1].X = (string)value;
      }
      else
      {
        _points.Data[row - 1].Y = (string)value;
      }

      RaiseSourceUpdate();
    }

    private void UnitsBoxTextChanged(object sender, TextChangedEventArgs e)
    {
      _units = _textBox.Text;

      RaiseSourceUpdate();
    }

    private void RemoveButtonOnClick(object sender, RoutedEventArgs e)
    {
      // With no current cell (RowIndex -1), the last row is the one removed; row 0 is the header
      // and is never removed.
      var row = _pointsGridEditor.CurrentCell.RowIndex != -1 ? _pointsGridEditor.CurrentCell.RowIndex : _pointsGridEditor.Model.RowCount - 1;
      if (row > 0)
      {
        //  Do not allow the number of rows to be less than the minimum points
        if (_pointsGridEditor.Model.RowCount > MinimumPasteCount - 1)
        {
          // The model row and the grid row are removed together so Data[r - 1] keeps matching grid
          // row r.
          _points.Data.RemoveAt(row - 1);

          _pointsGridEditor.Model.RemoveRows(row, 1);

          // This forces the layout update (grid size, e.g.) in order to paint properly after a row has been removed.
          _pointsGridEditor.Measure(Size.Empty);

          RaiseSourceUpdate();
        }
      }
    }

    private void AddButtonOnClick(object sender, RoutedEventArgs e)
    {
      // The new row goes after the last one, and both cells get its data-row number as a starting
      // value: with a header and 2 data rows, RowCount becomes 4, so X and Y are both "3".
      _pointsGridEditor?.Model.InsertRows(_pointsGridEditor.Model.RowCount, 1);

      var value = (_pointsGridEditor.Model.RowCount - 1).ToString();

      _pointsGridEditor.Model[_pointsGridEditor.Model.RowCount - 1, 0].CellValue = value;
      _pointsGridEditor.Model[_pointsGridEditor.Model.RowCount - 1, 0].CellValueType = typeof(double);

      _pointsGridEditor.Model[_pointsGridEditor.Model.RowCount - 1, 1].CellValue = value;
      _pointsGridEditor.Model[_pointsGridEditor.Model.RowCount - 1, 1].CellValueType = typeof(double);

      SetEditingCellStyle(_pointsGridEditor.Model[_pointsGridEditor.Model.RowCount - 1, 0]);
      SetEditingCellStyle(_pointsGridEditor.Model[_pointsGridEditor.Model.RowCount - 1, 1]);

      // The model gets the same value as the grid so both stay in step before UpdateSource is
      // raised.
      _points.Data.Add(new Data() { X = value, Y = value });

      RaiseSourceUpdate();

      _pointsGridEditor.Measure(Size.Empty);
    }

    private void UpdateUnitsTextBox()
    {
      _textBox.Text = _units;
    }

    private void UpdateGrid()
    {
      // With no header column, column 0 is a data column, so the X and Y headings sit in row 0 at
      // columns 0 and 1.
      _pointsGridEditor.Model.HeaderColumns = 0;

      _pointsGridEditor.Model.InsertColumns(0, 1);

      _pointsGridEditor.Model[0, 0].CellValue = "X";
      _pointsGridEditor.Model[0, 1].CellValue = "Y";

      SetHeaderCellStyle(_pointsGridEditor.Model[0, 0]);
      SetHeaderCellStyle(_pointsGridEditor.Model[0, 1]);

      UpdatePointsGrid();
    }

    private void UpdatePointsGrid()
    {
      //  Keep the first row that has a header. Only remove the data rows
      if (_pointsGridEditor.Model.RowCount > 1)
      {
        // Removes every data row before reinserting them from _points, so calling this again does
        // not duplicate points.
        _pointsGridEditor.Model.RemoveRows(1, _pointsGridEditor.Model.RowCount - 1);
      }

      foreach (var dataPoint in _points.Data)
      {
        // Each point is appended at the current RowCount, so point k lands on grid row k + 1.
        var i = _pointsGridEditor.Model.RowCount;
        _pointsGridEditor.Model.InsertRows(i, 1);

        _pointsGridEditor.Model[i, 0].CellValue = dataPoint.X;

        _pointsGridEditor.Model[i, 1].CellValue = dataPoint.Y;

        SetEditingCellStyle(_pointsGridEditor.Model[i, 0]);
        SetEditingCellStyle(_pointsGridEditor.Model[i, 1]);
      }
    }

    private static void SetHeaderCellStyle(GridStyleInfo cell)
    {
      cell.CellType = "Header";
      cell.Background = new SolidColorBrush(Colors.LightGray);
      cell.VerticalAlignment = VerticalAlignment.Center;
      cell.HorizontalAlignment = HorizontalAlignment.Center;
    }

    private static void SetEditingCellStyle(GridStyleInfo cell)
    {
      cell.Foreground = new SolidColorBrush(Colors.Black);
      cell.Font.FontWeight = FontWeights.Medium;
      cell.Font.FontSize = 11;
      cell.CellValueType = typeof(string);
      cell.VerticalAlignment = VerticalAlignment.Center;
      cell.HorizontalAlignment = HorizontalAlignment.Right;
      cell.TextWrapping = TextWrapping.NoWrap;

      // The culture's number format is cloned so clearing the group separator changes only this
      // cell, which then shows numbers without thousands separators.
      cell.NumberFormat = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.Clone() as System.Globalization.NumberFormatInfo;
      cell.NumberFormat.NumberGroupSeparator = "";
      // Repaints the cell so the new style shows at once.
      cell.GridModel.ActiveGridView.InvalidateCell(new Syncfusion.Windows.Controls.Cells.RowColumnIndex(cell.RowIndex, cell.ColumnIndex));

    }

    public void SetData(string units, string points)
    {
      _units = units;
      // Replaces the model but not the grid or the units box; those are only filled from _units
      // and _points in OnApplyTemplate.
      _points = ModelSerializer.DeserializeString<Calibrators>(BuildCalibratorsString(points));
    }

    private static string BuildCalibratorsString(string points)
    {
      // The stored points are a fragment of Data elements, so a Calibrators root is added around
      // them to make a document the serializer can read.
      var header = "<Calibrators>";

      // If eventually the serialization is correlated to the Xml Specification of the Interpolation Values, this code can be eliminated.
      points = points.Replace("xmlns=\"http://www.assaytools.example/matrixtransformanalysis\"", "");
      var footer = "</Calibrators>";

      return header + points + footer;

    }

    #endregion

    #region Update Event Handlers.

    private EventHandler _updateSource;

    /// <summary>
    /// The custom accessors swap the handler delegate with a compare-and-exchange loop: each pass
    /// builds a new combined delegate from the value read and retries if another thread changed the
    /// field in between.
    /// </summary>
    public event EventHandler UpdateSource
    {
      add
      {
        EventHandler updateSource;
        EventHandler assumedValue;

        do
        {
          updateSource = _updateSource;
          assumedValue = updateSource + value;
        }
        while (Interlocked.CompareExchange(ref _updateSource, assumedValue, updateSource) != updateSource);
      }
      remove
      {
        EventHandler updateSource;
        EventHandler assumedValue;

        do
        {
          updateSource = _updateSource;
          assumedValue = updateSource - value;
        }
        while (Interlocked.CompareExchange(ref _updateSource, assumedValue, updateSource) != updateSource);
      }
    }

    #endregion

    #region Non-public Methods.

    private void RaiseSourceUpdate()
    {
      // The field is read once, so a handler removed during the call cannot cause a null
      // dereference here.
      _updateSource?.Invoke(this, new System.EventArgs());
    }

    #region Types.

    [XmlRoot(ElementName = "Calibrators")]
    public class Calibrators
    {
      [XmlElement(ElementName = "Data")]
      public List<Data> Data { get; set; }
    }

    [XmlRoot(ElementName = "Data")]
    public class Data
    {
      [XmlAttribute(AttributeName = "X")]
      public string X { get; set; }

      [XmlAttribute(AttributeName = "Y")]
      public string Y { get; set; }

      // This ToString is located at this level, because of that the result is only the X;Y coordinates 
      // without the XML Data tag.
      public override string ToString()
      {
        return "(" + X + ";" + Y + ")";
      }

    }

    #endregion


    #endregion
  }
}
