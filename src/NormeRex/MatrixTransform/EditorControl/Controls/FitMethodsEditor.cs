/*
 * Shows two lists of checkboxes, one for curve fit methods and one for weightings, and keeps their
 * ticks in step with stored values. SetData wraps the weighting CSV and the serialized Method
 * elements into one BestFitSearch document, deserializes it and ticks the matching items.
 * OnApplyTemplate gives the template parts named Fits and Weighting their item lists and checkbox
 * templates, which are built in code. Each click keeps at least one item ticked in its list and
 * then raises UpdateSource so the owner can read the ticks back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NormeRex.Data;
using NormeRex.Data.Xml;


namespace NormeRex.MatrixTransform.EditorControl.Controls
{
    /// <summary>
    /// Editor that controls the list of curve fit methods and weightings shown as checkboxes.
    /// </summary>
    public class FitMethodsEditor : ItemsControl
    {
        #region Fields

        /// <summary>
        /// Weighting choices as display text and factory name pairs; the display text may hold HTML
        /// character references, so the constructor decodes it into WeightingList, and only that
        /// copy is bound.
        /// </summary>
        readonly List<FitMethodsPanelEditor.ListBoxCheckableItem> _weightsModel = 
            new List<FitMethodsPanelEditor.ListBoxCheckableItem>
                {
                    new FitMethodsPanelEditor.ListBoxCheckableItem("None", "None"),
                    new FitMethodsPanelEditor.ListBoxCheckableItem("1/x", "1/x"),
                    new FitMethodsPanelEditor.ListBoxCheckableItem("1/y", "1/y"),
                    new FitMethodsPanelEditor.ListBoxCheckableItem("1/x&#178;", "1/x2"),
                    new FitMethodsPanelEditor.ListBoxCheckableItem("1/y&#178;", "1/y2"),
                    new FitMethodsPanelEditor.ListBoxCheckableItem("x&#178;", "x2"),
                    new FitMethodsPanelEditor.ListBoxCheckableItem("y&#178;", "y2"),
                };
        /// <summary>
        /// Kept so that when the template is applied again, the old fits control can be detached
        /// from its list.
        /// </summary>
        private ItemsControl _fitsControl;
        private ItemsControl _weightingControl;

        #endregion

        static FitMethodsEditor()
        {
            // Makes WPF look up a style keyed to this type, which is where the Fits and Weighting
            // parts are expected to come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FitMethodsEditor),
                new FrameworkPropertyMetadata(typeof(FitMethodsEditor)));
        }
        #region Properties

        /// <summary>
        /// Built once in the constructor and never replaced, so the checkboxes, SetData and the
        /// click handlers all work on the same item objects.
        /// </summary>
        public List<FitMethodsPanelEditor.ListBoxCheckableItem> WeightingList { get; }
        public List<FitMethodsPanelEditor.ListBoxCheckableItem> FitMethodList { get; }

        #endregion

        #region Constructors

        public FitMethodsEditor()
        {
            WeightingList = _weightsModel.Select(x => new FitMethodsPanelEditor.ListBoxCheckableItem(
                                                     HttpUtility.HtmlDecode(x.DisplayName), x.FactoryName))
                                        .ToList();

            // SetData matches these items against stored methods by both display name and factory
            // name.
            FitMethodList = BestFitSearchMethods.GetMethods()
                                               .Select(x => new FitMethodsPanelEditor.ListBoxCheckableItem(
                                                           x.DisplayName, x.FactoryName)).ToList();
        }

        #endregion

        /// <summary>
        /// Pass in the values from the model (Curve.WeightCSV, Curve.Methods) 
        /// and update view to reflect those values.
        /// </summary>
        /// <param name="weightCsv">The comma separated weighting factory names.</param>
        /// <param name="methods">The list of methods as a serialized BestFitSearch string.</param>
        public void SetData(string weightCsv, string methods)
        {
            // Joining both values into one document lets a single deserialize produce the methods
            // and the weightings together.
            var bfsSerialized = BuildBestFitSearchString(weightCsv, methods);
            var bfs = ModelSerializer.DeserializeString<BestFitSearch>(bfsSerialized);

            // SetData sets every IsChecked from the new data, so calling it again clears the
            // earlier ticks.
            FitMethodList.ForEach(model =>
                {
                    // A stored method ticks an item only if both names match; a stored method with
                    // a different display name ticks nothing.
                    model.IsChecked = bfs.Method.FirstOrDefault(mta => mta.DisplayName == model.DisplayName
                                                         && mta.FactoryName == model.FactoryName) != null;
                });

            // Example: "1/x,y2" splits into "1/x" and "y2", which tick those two weightings;
            // entries are compared exactly, and an empty CSV yields one empty entry that ticks
            // nothing.
            var weights = bfs.WeightCSV.Split(new [] { ','});

            WeightingList.ForEach(model =>
                {
                    model.IsChecked = weights.FirstOrDefault(x => x == model.FactoryName) != null;
                });
        }
        
        
        #region Private Methods

        private static string BuildBestFitSearchString(string weightCsv, string methods)
        {
            string bfs = "<BestFitSearch xmlns=\"http://www.normerex.com/bestfitsearch\" WeightCSV=\"" 
                         + weightCsv +"\" >";

            // Removing the namespace declaration from the fragment puts its Method elements under
            // the namespace declared once on the wrapper element.
            methods = methods.Replace("xmlns=\"http://www.normerex.com/bestfitsearch\"", "");
            return bfs + methods + "</BestFitSearch>";
        }

        #endregion

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Clear out the previous items source.
            if (_fitsControl != null)
            {
                _fitsControl.ItemsSource = null;
            }

            _fitsControl = GetTemplateChild("Fits") as ItemsControl;
            if (_fitsControl != null)
            {
                _fitsControl.ItemsSource = FitMethodList;
                _fitsControl.ItemTemplate = GetFitItemTemplate("IsChecked");
            }

            _weightingControl = GetTemplateChild("Weighting") as ItemsControl;
            if (_weightingControl != null)
            {
                _weightingControl.ItemsSource = WeightingList;
                _weightingControl.ItemTemplate = GetWeightItemTemplate("IsChecked");
            }
        }

        /// <summary>
        /// The tick binds two-way with a PropertyChanged trigger, so the item's IsChecked already
        /// holds the new state by the time FitCheckBoxClicked reads the list.
        /// </summary>
        private DataTemplate GetFitItemTemplate(string bindingPath)
        {
            var template = new FrameworkElementFactory(typeof(CheckBox));
            template.SetValue(HeightProperty, 24d);
            template.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            template.SetValue(VerticalAlignmentProperty, VerticalAlignment.Stretch);
            template.SetValue(ContentControl.ContentProperty, new Binding("DisplayName"));

            var binding = new Binding(bindingPath)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            template.SetBinding(ToggleButton.IsCheckedProperty, binding);
            template.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(FitCheckBoxClicked));
            return new DataTemplate { VisualTree = template };
        }

        /// <summary>
        /// Same as GetFitItemTemplate, except that clicks go to WeightCheckBoxClicked.
        /// </summary>
        private DataTemplate GetWeightItemTemplate(string bindingPath)
        {
            var template = new FrameworkElementFactory(typeof(CheckBox));
            template.SetValue(HeightProperty, 24d);
            template.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            template.SetValue(VerticalAlignmentProperty, VerticalAlignment.Stretch);
            template.SetValue(ContentControl.ContentProperty, new Binding("DisplayName"));

            var binding = new Binding(bindingPath)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            template.SetBinding(ToggleButton.IsCheckedProperty, binding);
            template.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(WeightCheckBoxClicked));
            return new DataTemplate { VisualTree = template };
        }

        #endregion
        #region Events (To the model)

        /// <summary>
        /// Raised after every click, including a click that was undone to keep one item ticked.
        /// </summary>
        public event EventHandler UpdateSource;

        private void RaiseSourceUpdate()
        {
            UpdateSource?.Invoke(this, new EventArgs());
        }

        #endregion

        #region Event Handlers (From the view in the ItemsTemplate)

        /// <summary>
        /// If the click left no method ticked, the box is ticked again, so the last method can't be
        /// unticked; either way the event is marked handled.
        /// </summary>
        private void FitCheckBoxClicked(object sender, RoutedEventArgs args)
        {
            var checkBox = (CheckBox)sender;

            if (FitMethodList.Any(x => x.IsChecked))
            {
                args.Handled = true;
            }
            else
            {
                // Through the two-way binding this restores the item's IsChecked as well.
                checkBox.IsChecked = true;
                args.Handled = true;
            }
            RaiseSourceUpdate();
        }

        /// <summary>
        /// Same rule as for fit methods: at least one weighting stays ticked.
        /// </summary>
        private void WeightCheckBoxClicked(object sender, RoutedEventArgs args)
        {
            var checkBox = (CheckBox)sender;

            if (WeightingList.Any(x => x.IsChecked))
            {
                args.Handled = true;
            }
            else
            {
                checkBox.IsChecked = true;
                args.Handled = true;
            }
            RaiseSourceUpdate();
        }

        #endregion
    }
}
