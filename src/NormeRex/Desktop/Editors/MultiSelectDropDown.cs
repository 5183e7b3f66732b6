/*
 * A ComboBox subclass whose popup gains an optional "Select All" check box above the item list. On
 * the first template application it moves the popup's ScrollViewer into a new two-row grid,
 * placing the check box in the auto-height top row. Later template applications are skipped.
 * CheckAll mirrors the check box in both directions, and _internalChange stops the property
 * callback from re-entering. The selection resets to the first item whenever the popup opens or
 * the items or ItemsSource change.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using NormeRex.Desktop.Tools;

namespace NormeRex.Desktop.Editors;

[TemplatePart(Name = "MultiSelectCombo", Type = typeof(ComboBox))]
public class MultiSelectDropDown : ComboBox
{
    private bool _internalChange;
    /// <summary>
    /// Created once per instance and exists before any template. The explicit empty Style keeps any
    /// implicit CheckBox style in scope from applying.
    /// </summary>
    private readonly CheckBox _selectAllCheckBox = new CheckBox
    {
        Content = "Select All",
        VerticalAlignment = VerticalAlignment.Top,
        HorizontalAlignment = HorizontalAlignment.Left,
        Margin = new Thickness(3.0),
        FontStyle = FontStyles.Italic,
        Style = new Style()
    };

    public static readonly DependencyProperty SummaryProperty =
        DependencyProperty.Register(nameof(Summary), typeof(string), typeof(MultiSelectDropDown),
            new PropertyMetadata(null));

    /// <summary>
    /// Tri-state with no default given, so it is null until set.
    /// </summary>
    public static readonly DependencyProperty CheckAllProperty =
        DependencyProperty.Register(nameof(CheckAll), typeof(bool?), typeof(MultiSelectDropDown),
            new PropertyMetadata(CheckAllChanged));

    /// <summary>
    /// Defaults to false, so OnApplyTemplate collapses the Select All box unless this is set.
    /// </summary>
    public static readonly DependencyProperty CheckAllVisibleProperty =
        DependencyProperty.Register(nameof(CheckAllVisible), typeof(bool), typeof(MultiSelectDropDown),
            new PropertyMetadata(CheckAllVisibleChanged));

    public static readonly DependencyProperty CanSelectProperty =
        DependencyProperty.Register(nameof(CanSelect), typeof(bool), typeof(MultiSelectDropDown),
            new PropertyMetadata(false));

    static MultiSelectDropDown()
    {

        DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectDropDown),
            new FrameworkPropertyMetadata(typeof(MultiSelectDropDown)));
    }

    private static void CheckAllVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        MultiSelectDropDown multiSelect = d as MultiSelectDropDown;
        bool isVisible = (bool)e.NewValue;
        // Works before the template is applied, because the check box exists from construction.
        multiSelect._selectAllCheckBox.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    private static void CheckAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        MultiSelectDropDown multiSelect = d as MultiSelectDropDown;
        // Setting IsChecked raises Checked or Unchecked, whose handlers write CheckAll back. The
        // flag makes any nested call from that return early.
        if (multiSelect._internalChange)
        {
            return;
        }

        multiSelect._internalChange = true;
        multiSelect._selectAllCheckBox.IsChecked = (bool?)e.NewValue;
        multiSelect._internalChange = false;
    }

    public bool? CheckAll
    {
        get => (bool?)GetValue(CheckAllProperty);
        set => SetValue(CheckAllProperty, value);
    }

    public bool CheckAllVisible
    {
        get => (bool)GetValue(CheckAllVisibleProperty);
        set => SetValue(CheckAllVisibleProperty, value);
    }

    public string Summary
    {
        get => (string)GetValue(SummaryProperty);
        set => SetValue(SummaryProperty, value);
    }

    public bool CanSelect
    {
        get => (bool)GetValue(CanSelectProperty);
        set => SetValue(CanSelectProperty, value);
    }

    /// <summary>
    /// Ensures the popup is restructured only once; a template applied later does not get the grid.
    /// </summary>
    private bool _isFirstTemplateApplied;

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (_isFirstTemplateApplied)
        {
            return;
        }

        // Requires a PART_Popup whose logical children include a Border and a ScrollViewer; First
        // throws if either is missing.
        var popup = (Popup) Template.FindName("PART_Popup", this);
        popup.Opened += PopupOnOpened;
        var border = popup.GetLogicalChildren<Border>().First();
        var grid = new Grid();
        grid.RowDefinitions.Add(new RowDefinition{Height = GridLength.Auto});
        grid.RowDefinitions.Add(new RowDefinition());
        
        var scrollViewer = popup.GetLogicalChildren<ScrollViewer>().First();
        Grid.SetRow(scrollViewer, 1);
        // The border must release the ScrollViewer before the grid adds it, since an element can
        // have only one logical parent.
        border.Child = null;
        int index1 = grid.Children.Add(scrollViewer);

        //"Select All" checkbox.
        _selectAllCheckBox.Checked += delegate { CheckAll = _selectAllCheckBox.IsChecked; };
        _selectAllCheckBox.Unchecked += delegate { CheckAll = _selectAllCheckBox.IsChecked; };
        int index2 = grid.Children.Add(_selectAllCheckBox);
        border.Child = grid;
        _selectAllCheckBox.Visibility = CheckAllVisible ? Visibility.Visible : Visibility.Collapsed;
        _isFirstTemplateApplied = true;
    }

    private void PopupOnOpened(object sender, System.EventArgs e)
    {
        // Each opening resets the highlighted selection to the first item.
        SelectedIndex = 0;
        ScrollBar scrollBar = ((Popup)sender).GetLogicalChildren<ScrollViewer>().First()
            .GetVisualChildren<ScrollBar>().FirstOrDefault(candidate => candidate.Name.Equals("PART_VerticalScrollBar"));
        if (scrollBar != null)
        {
            // While Select All is visible, the vertical scroll bar is pulled up by 21 units so it
            // also runs alongside the check box row.
            scrollBar.Margin = CheckAllVisible ? new Thickness(0, -21, 0, 0) : new Thickness(0);
        }
    }

    protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
    {
        base.OnItemsSourceChanged(oldValue, newValue);
        // A new source resets the selection to the first item.
        SelectedIndex = 0;
    }

    protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        base.OnItemsChanged(e);
        SelectedIndex = 0;
    }
}
