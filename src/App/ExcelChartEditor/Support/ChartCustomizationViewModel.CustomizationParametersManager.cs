/*
 * Builds a WPF options editor for chart customization by reflecting over the public properties of
 * ChartCustomizationViewModel and adding one labelled row per property to a General, X Axis or Y
 * Axis section, with a TextBox, CheckBox or ComboBox two-way bound to the main view model's
 * CustomizationParameters. Control events decide when edits are pushed to the chart through
 * TryUpdateParameters, which asks MainViewModel to redraw only when the parameters report no
 * errors. The _shouldUpdate flag mutes these handlers while controls are being generated, between
 * BeginUpdate and EndUpdate, and for half a second after an error is shown. Bind must supply the
 * report before GenerateControls, because generation reads its titles to hide the title options.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Serialization;
using NormeRex.Common.Desktop.Converters;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.ExcelChartEditor.ViewModel;
using NormeRex.Desktop.Tools.Converters;
using Brushes = System.Windows.Media.Brushes;
using Binding = System.Windows.Data.Binding;
using UserControl = System.Windows.Controls.UserControl;

// ReSharper disable PossibleNullReferenceException

namespace App.ExcelChartEditor.Support
{
    internal class CustomizationParametersManager : ICustomizationParametersManager
    {
        /// <summary>
        /// Enter pushes the edit at once and lets a validation error be reported. Any other key, or
        /// Enter while updates are muted, only marks the text as dirty so that losing focus will
        /// push it later.
        /// </summary>
        private async void OnTextBoxChanged(object sender, KeyEventArgs e)
        {
            if (_shouldUpdate && e.Key == Key.Return)
            {
                var tb = sender as TextBox;
                await UpdateTheBoundProperties(tb, true);
            }
            else
            {
                _textChangedSinceLastUpdate = true;
            }
        }

        /// <summary>
        /// Redraws only when a key was released since the last successful update, and passes false
        /// so a validation error is not reported here; TryUpdateParameters still refuses to redraw
        /// while errors exist.
        /// </summary>
        private async void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var tb = sender as TextBox;
            if (!_shouldUpdate) return;

            if (!_textChangedSinceLastUpdate) return;

            await UpdateTheBoundProperties(tb, false);
        }

        /// <summary>
        /// The CheckBox Tag holds the property name plus "Specified" (set in
        /// CreateControlFromPropertyTypeName), so checking or unchecking "ShowTitle" sets
        /// "ShowTitleSpecified" to true by reflection; First throws if no such property exists. The
        /// bound boolean itself is written by the binding.
        /// </summary>
        private void ToggleButtonChanged(object sender, RoutedEventArgs e)
        {
            if (!_shouldUpdate) return;
            var cb = sender as CheckBox;
            var propertyName = cb.Tag.ToString();

            CustomizationParameters.GetType().GetProperties().First(p => string.Equals(p.Name, propertyName)).SetValue(CustomizationParameters, true, null);
            TryUpdateParameters();
       }

        /// <summary>
        /// Creates the option controls in the General, X Axis and Y Axis sections and
        /// sets visibility per ui assumptions so that states that would lead to errors are not available.
        /// </summary>
        public void GenerateControls(Grid parentGrid)
        {
            // Rows 1 to 3 of the parent grid are used; the inner grid names become "GeneralGrid",
            // "XAxisGrid" and "YAxisGrid", which GetCorrectOptionGrid matches by substring.
            var grids = new[]
            {
                CreateExpandedGrid(parentGrid, "General", 1),
                CreateExpandedGrid(parentGrid, "X Axis", 2),
                CreateExpandedGrid(parentGrid, "Y Axis", 3),
            };
            SetUpGrids(grids);
        }

        /// <summary>
        /// Each row has the label panel in column 0 and the control in column 1. _shouldUpdate is
        /// cleared for the whole loop so that binding initial values into new controls does not
        /// fire update handlers.
        /// </summary>
        private void SetUpGrids(IEnumerable<Grid> grids)
        {
            _shouldUpdate = false;
            var properties = typeof(ChartCustomizationViewModel).GetProperties();
            // Splits a PascalCase name into words: before an uppercase letter that starts a word
            // after an uppercase run ("HTMLFormat" gives "HTML Format"), before any uppercase
            // letter after a non-uppercase character ("RangeMax" gives "Range Max"), and between a
            // letter and a non-letter ("Chart2" gives "Chart 2").
            var r = new Regex(@"
    (?<=[A-Z])(?=[A-Z][a-z]) |
     (?<=[^A-Z])(?=[A-Z]) |
     (?<=[A-Za-z])(?=[^A-Za-z])", RegexOptions.IgnorePatternWhitespace);

            foreach (var p in properties)
            {
                var name = p.Name;
                // Properties ending in "Specified", those marked XmlIgnore and the histogram-only
                // exclusions get no row at all.
                if (name.EndsWith(cSpecified)) continue;
                var attributesForProperty = p.GetCustomAttributes(true);
                if (attributesForProperty.Any(a => a.GetType() == typeof(XmlIgnoreAttribute))) continue;
                if (IsHistogramDNY(name)) continue;
                // name is passed by ref and comes back with its axis prefix removed, so
                // "HorizontalAxisCrossesValue" lands in the X Axis grid and is shown as "Axis
                // Crosses Value". The unstripped p.Name is still used for the help image, tags and
                // binding path.
                var vgrid = GetCorrectOptionGrid(grids, ref name);
                var displayName = r.Replace(name, " "); 

                var typeName = p.PropertyType.Name;
                vgrid.RowDefinitions.Add(new RowDefinition{Height=GridLength.Auto});
                var panelForLabel = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };
                Grid.SetRow(panelForLabel, vgrid.RowDefinitions.Count - 1);

                panelForLabel.Children.Add(new Label
                {
                    Content = displayName,
                    Margin = new Thickness(3),
                });
                var image = ChartHelpProvider.CreateHelpImage(p.Name);
                if (image != null) panelForLabel.Children.Add(image);
                vgrid.Children.Add(panelForLabel);
                WriteBooleanPropertyNamesToTags(panelForLabel, p.Name);
                var control = CreateControlFromPropertyTypeName(p.Name, typeName, r);
                // Types other than String, Boolean and CurveFitAxisCrosses keep their label row
                // but get no control.
                if (control == null) continue;
                control.Margin = new Thickness(3);
                Grid.SetRow(control, vgrid.RowDefinitions.Count - 1);
                Grid.SetColumn(control, 1);
                vgrid.Children.Add(control);
                _paramControls.Add(control);
                WriteBooleanPropertyNamesToTags(control, p.Name);
            }
            ActivateShowAxisButtonEnablement();
            ShowMajorAndMinorAxisTitleTextBoxes();
            _shouldUpdate = true;
        }

        /// <summary>
        /// Only applies to histogram charts; for them the listed X axis and vertical crossing value
        /// properties are left out of the editor.
        /// </summary>
        private bool IsHistogramDNY(string lowercasename)
        {
            if (_mainViewModel.ChartType != CustomizableChartType.Histogram) return false;
            return string.Equals(lowercasename, "XAxisRangeMax") ||
                string.Equals(lowercasename, "XAxisRangeMin") ||
                string.Equals(lowercasename, "XAxisNumberFormat") ||
                string.Equals(lowercasename, "XAxisNumberFormat") ||
                string.Equals(lowercasename, "XAxisMajorUnits") ||
                string.Equals(lowercasename, "XAxisMinorUnits") ||
                string.Equals(lowercasename, "VerticalAxisCrossesValue");
        }

        /// <summary>
        /// Both the label panel and the control of a row reach here, so for each of the five listed
        /// properties both elements end up in _options and can be shown or hidden together.
        /// </summary>
        private void WriteBooleanPropertyNamesToTags(FrameworkElement control, string propertyName)
        {
            WriteBooleanPropertyNamesToTags(control, propertyName, "HorizontalAxisCrossesValue");
            WriteBooleanPropertyNamesToTags(control, propertyName, "VerticalAxisCrossesValue");
            WriteBooleanPropertyNamesToTags(control, propertyName, nameof(ChartCustomizationViewModel.ShowTitle));
            WriteBooleanPropertyNamesToTags(control, propertyName, nameof(ChartCustomizationViewModel.ShowXAxisTitle));
            WriteBooleanPropertyNamesToTags(control, propertyName, nameof(ChartCustomizationViewModel.ShowYAxisTitle));
        }
        
        private void WriteBooleanPropertyNamesToTags(FrameworkElement control, string propertyName, string booleanValueNameSought)
        {
            if (!string.Equals(propertyName, booleanValueNameSought)) return;
            var tag = control.Tag;
            var tagstr = tag?.ToString();
            // An existing Tag is kept, so a CheckBox keeps "ShowTitleSpecified" while a label
            // panel or TextBox, which start untagged, receive the bare property name.
            if (string.IsNullOrEmpty(tagstr)) control.Tag = booleanValueNameSought;
            _options.Add(control);
        }

        /// <summary>
        /// "VerticalGrid" and "HorizontalGrid" are tested first, so gridline properties go to the X
        /// Axis and Y Axis sections respectively instead of being routed by their Vertical or
        /// Horizontal word. Names matching no branch keep their text and fall back to the first
        /// grid, General.
        /// </summary>
        private Grid GetCorrectOptionGrid(IEnumerable<Grid> grids, ref string propertyName)
        {
            Grid optionGrid = null;
            var gs = grids as Grid[] ?? grids.ToArray();
            if (propertyName.Contains("VerticalGrid"))
            {
                optionGrid = gs.FirstOrDefault(g => g.Name.Contains(cXAxis));
                propertyName = propertyName.Replace(cVert, string.Empty);
            }
            else if (propertyName.Contains("HorizontalGrid"))
            {
                optionGrid = gs.FirstOrDefault(g => g.Name.Contains(cYAxis));
                propertyName = propertyName.Replace(cHorizontal, string.Empty);
            }
            else if (propertyName.Contains(cXAxis) || propertyName.Contains(cHorizontal))
            {
                optionGrid = gs.FirstOrDefault(g => g.Name.Contains(cXAxis));
                propertyName = propertyName.Replace(cXAxis, string.Empty).Replace(cHorizontal, string.Empty);
            }
            else if (propertyName.Contains(cYAxis) || propertyName.Contains(cVert))
            {
                optionGrid = gs.FirstOrDefault(g => g.Name.Contains(cYAxis));
                propertyName = propertyName.Replace(cYAxis, string.Empty).Replace(cVert, string.Empty);
            }

            return optionGrid ?? gs.First();
        }

        private Control CreateControlFromPropertyTypeName(string property, string typename, Regex reggie)
        {
            Control nullcontrol = null;
            // UpdateSourceTrigger.PropertyChanged writes every keystroke into the view model, so
            // its validation stays current; the key and focus handlers only decide when the chart
            // is redrawn.
            var binding = new Binding
            {
                Path = new PropertyPath(property),
                Source = CustomizationParameters,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                
            };
            if (string.Equals(typename, "String"))
            {
                var tb = new TextBox
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                };
                tb.KeyUp += OnTextBoxChanged;
                tb.LostKeyboardFocus += OnTextBoxLostKeyboardFocus;
                // Text boxes for axis range properties are indexed by property name; Add throws if
                // the same name is generated twice.
                if (property.Contains("AxisRange"))
                {
                   _axisRangeTextBoxes.Add(property, tb);
                };
                // Chart size and number format text is bound as is; every other string property
                // goes through the locale-aware double converter.
                if (property.Equals("ChartHeight") || property.Equals("ChartWidth") || property.Contains("AxisNumberFormat")) {} else
                {
                    binding.Converter = new DoubleToCurrentLocaleStringConverter();
                }
                binding.ValidatesOnDataErrors = true;
                var bindingExpression = tb.SetBinding(TextBox.TextProperty, binding);
                return tb;
            }

            if (string.Equals(typename, "Boolean"))
            {
                var cb = new CheckBox
                {
                    Tag = property + cSpecified,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Left
                };

                cb.Checked += ToggleButtonChanged;
                cb.Unchecked += ToggleButtonChanged;

                var bindingExpression =
                    cb.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, binding);

                return cb;
            }

            if (string.Equals(typename, "CurveFitAxisCrosses"))
            {
                var cb = new ComboBox
                {
                    Tag = property + cSpecified
                };

                // Histograms show HistogramVerticalAxisCrosses names for the vertical crossing
                // option, while the selected index is still converted through CurveFitAxisCrosses.
                cb.ItemsSource = _mainViewModel.ChartType ==
                                 CustomizableChartType.Histogram && string.Equals(property, "VerticalAxisCrosses")
                    ? ModelExtensions.GetUserFriendlyNamesFromEnum<HistogramVerticalAxisCrosses>()
                    : ModelExtensions.GetUserFriendlyNamesFromEnum<CurveFitAxisCrosses>();
                binding.Converter = new IndexToEnumConverter<CurveFitAxisCrosses>();
                var b = cb.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, binding);
                cb.SelectionChanged += (o, e) =>
                {
                    // Besides marking the matching "Specified" property true and redrawing, a
                    // selection change re-evaluates which crossing value rows are visible.
                    if (!_shouldUpdate) return;
                    // because setting the tag to the boolean name allows us to dynamically 
                    // allow access to only the bool and guarantees that if there are changes between
                    // these value names internally that we don't have to change our array index values, that means we can't
                    // enumerate over it, and instead have to do something more exhaustive
                    var cbox = o as ComboBox;
                    var propertyNameThatShouldBeSetToTrue = cbox.Tag.ToString();
                    var elementToSetToTrue = CustomizationParameters.GetType().GetProperties()
                        .First(p => string.Equals(p.Name, propertyNameThatShouldBeSetToTrue));
                    elementToSetToTrue.SetValue(CustomizationParameters, true,null); // we know this is true
                    TryUpdateParameters();
                    ActivateShowAxisButtonEnablement();
                };
                _options.Add(cb);
                return cb;
            }

            return nullcontrol;
        }

        /// <summary>
        /// The crossing value rows (label panel and TextBox, tagged with the exact property name)
        /// are visible only while the matching crossing mode is AxisValue, and collapsed for every
        /// other mode.
        /// </summary>
        private void ActivateShowAxisButtonEnablement()
        {
            foreach (var element in _options.Where(o => o.Tag != null && o.Tag.ToString().Equals("VerticalAxisCrossesValue")))
            {
                element.Visibility = CustomizationParameters.VerticalAxisCrosses == CurveFitAxisCrosses.AxisValue ? Visibility.Visible : Visibility.Collapsed;
            }
            foreach (var element in _options.Where(o => o.Tag != null && o.Tag.ToString().Equals("HorizontalAxisCrossesValue")))
            {
                element.Visibility = CustomizationParameters.HorizontalAxisCrosses == CurveFitAxisCrosses.AxisValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Mutes control handlers so the view model can be changed in code without each change
        /// redrawing the chart; pair it with EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            _shouldUpdate = false;
        }

        /// <summary>
        /// Pulls current view model values back into every generated control; GetBindingExpression
        /// returns null for properties a control has no binding on, hence the null checks.
        /// Visibility of the crossing value rows is recomputed before handlers are re-enabled.
        /// </summary>
        public void EndUpdate()
        {
            foreach (var fe in _paramControls)
            {
                fe.GetBindingExpression(TextBox.TextProperty)?.UpdateTarget();
                fe.GetBindingExpression(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty)?.UpdateTarget();
                fe.GetBindingExpression(System.Windows.Controls.Primitives.Selector.SelectedIndexProperty)?.UpdateTarget();
            }

            ActivateShowAxisButtonEnablement();

            _shouldUpdate = true;
        }

        /// <summary>
        /// Handlers stay muted for 500 ms after the error is raised, so edits arriving in that
        /// window are not pushed to the chart.
        /// </summary>
        private async Task ShowError(string message)
        {
            _shouldUpdate = false;
            _mainViewModel.RaiseErrorOccurred(message);
            await Task.Delay(500);
            _shouldUpdate = true;
        }

        public CustomizationParametersManager(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel ?? throw new ArgumentNullException("mainViewModel");
        }

        private ChartCustomizationViewModel CustomizationParameters => _mainViewModel.CustomizationParameters;

        private readonly MainViewModel _mainViewModel;
        private ReportChart _report;
        /// <summary>
        /// Set on key release and cleared only after a successful redraw, so a failed update leaves
        /// it set and the next focus loss retries.
        /// </summary>
        private bool _textChangedSinceLastUpdate;
        /// <summary>
        /// Latches true after the title options have been hidden once; from then on both Bind and
        /// the hiding step do nothing.
        /// </summary>
        private bool _axisTitlesCanBeTransitioned;
        private readonly List<FrameworkElement> _paramControls = new List<FrameworkElement>();
        /// <summary>
        /// Filled by CreateControlFromPropertyTypeName for range text boxes; nothing shown here
        /// reads it.
        /// </summary>
        private readonly Dictionary<string, TextBox> _axisRangeTextBoxes = new Dictionary<string, TextBox>();
        /// <summary>
        /// Elements whose visibility depends on other values: tagged label panels and controls from
        /// WriteBooleanPropertyNamesToTags, plus every CurveFitAxisCrosses ComboBox.
        /// </summary>
        private readonly List<FrameworkElement> _options = new List<FrameworkElement>();

        /// <summary>
        ///     Hides the Title, XAxis Title, and YAxis Title options whose titles
        ///     are empty in the bound report.
        /// </summary>
        private void ShowMajorAndMinorAxisTitleTextBoxes()
        {
            // Reads _report, so Bind must have run before the first GenerateControls. Axis[0]
            // feeds the X axis title option and Axis[1] the Y axis one.
            if (_axisTitlesCanBeTransitioned) return;
            SetControlVisibility(_report.Title, nameof(ChartCustomizationViewModel.ShowTitle));
            SetControlVisibility(_report.Axis[0].Title, nameof(ChartCustomizationViewModel.ShowXAxisTitle));
            SetControlVisibility(_report.Axis[1].Title, nameof(ChartCustomizationViewModel.ShowYAxisTitle));
            _axisTitlesCanBeTransitioned = true;
        }

        private void SetControlVisibility(string parameterToEvaluate, string optionalParameters)
        {
            // A non-empty title leaves its options alone. For an empty one, matching uses
            // Contains, so "ShowTitle" collapses the label panel and the CheckBox tagged
            // "ShowTitleSpecified".
            if (!string.IsNullOrEmpty(parameterToEvaluate)) return;
            foreach (var option in _options.Where(o => o.Tag != null && o.Tag.ToString().Contains(optionalParameters)))
            {
                option.Visibility = Visibility.Collapsed;
            }
        }

        public void Bind(ReportChart report)
        {
            // Once the title options have been hidden, later reports are ignored and _report keeps
            // the first one.
            if (_axisTitlesCanBeTransitioned) return;
            _report = report;
        }

        private const string
            cSpecified = "Specified",
            cXAxis = "XAxis",
            cYAxis = "YAxis",
            cVert = "Vertical",
            cHorizontal = "Horizontal",
            cGrid = "Grid";
        
        /// <summary>
        /// The Expander starts expanded with the new two-column grid as its content; each column
        /// has a minimum width of 150.
        /// </summary>
        private Grid CreateExpandedGrid(Grid parentGrid, string expanderHeader, int row)
        {
            var expander = new Expander
            {
                IsExpanded = true,
                Margin = new Thickness(5),
                Header = expanderHeader,
            };
            Grid.SetRow(expander, row);
            Grid.SetColumn(expander, 0);
            var grid = new Grid
            {
                Name = expanderHeader.Replace(" ", string.Empty) + cGrid,
                ColumnDefinitions =
                {
                    new ColumnDefinition {MinWidth= 150},
                    new ColumnDefinition {MinWidth= 150}
                }
            };
            expander.Content = grid;
            parentGrid.Children.Add(expander);
            return grid;
        }

        private bool _shouldUpdate = true;

        /// <summary>
        /// Properties without an entry in RuleMap skip validation lookup and go straight to
        /// TryUpdateParameters. Otherwise the indexer returns the error text for that path; it is
        /// shown only when Enter triggered the update, and in every other case TryUpdateParameters
        /// runs.
        /// </summary>
        private async Task UpdateTheBoundProperties(TextBox textBox, bool waitForUpdate)
        {
            var bindingPath = textBox.GetBindingExpression(TextBox.TextProperty).ParentBinding.Path.Path;
            if (!CustomizationParameters.RuleMap.ContainsKey(bindingPath))
            {
                TryUpdateParameters();
                return;
            }

            var error = CustomizationParameters[bindingPath];

            if (!string.IsNullOrEmpty(error) && waitForUpdate)
            {
               await ShowError(error);
            }
            else
            {
                TryUpdateParameters();
            }
        }

        /// <summary>
        /// When the parameters have errors nothing is redrawn and the dirty flag stays set.
        /// Otherwise the chart is redrawn through UpdateChart(false) and the dirty flag is cleared.
        /// </summary>
        private void TryUpdateParameters()
        {
            if (CustomizationParameters.HasErrors) return;
            _mainViewModel.ShouldRaiseCustomizationTextChanged = false;
            _mainViewModel.ShouldRaiseCustomizationTextChanged = true;
            _mainViewModel.UpdateChart(false);
            _textChangedSinceLastUpdate = false;
        }
    }
}
