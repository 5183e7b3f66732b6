/*
 * Hosts a MultiplexConcentrationsEditor inside a panel editor and converts between its state and a
 * bound serialized settings string. OnBind deserializes the bound value into one of two modes: a
 * sequence (factor, operation and one start concentration per container) or explicit concentration
 * lists per container. Every editor change event goes through one handler that serializes the
 * editor back into the binding and refreshes the summary text. The _parsing flag blocks that
 * write-back while values are being pushed into the editor. Layout and PlateIDs from the context
 * are applied later through the dispatcher, and work that needs a loaded editor, such as focusing,
 * is queued until its Loaded event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
   public class AnalyteConcentrationsPanel : PanelEditor<IBindingSource<string>, IProtocolContext>
   {
      /// <summary>
      /// Only changes to these context properties re-apply the context;
      /// HandleContextPropertyChanged ignores all other names.
      /// </summary>
      private static readonly string[] ContextProperties = { "Layout", "PlateIDs" };

      private readonly MultiplexConcentrationsEditor _concentrationEditor = new MultiplexConcentrationsEditor();
      /// <summary>
      /// Work deferred until the hosted editor raises Loaded; OnEditorLoaded drains it first-in,
      /// first-out.
      /// </summary>
      private readonly Queue<Action> _loadedActions = new Queue<Action>();
      /// <summary>
      /// True while ParseValue or ApplyContext push values into the editor, whose change events
      /// would otherwise write a half-loaded state back to the binding.
      /// </summary>
      private bool _parsing;
      /// <summary>
      /// Assigned by Initialize and read by UpdateFixedEditorSettings, so Initialize must run
      /// before anything that calls it.
      /// </summary>
      private PanelSettings _initialSettings;

      #region Constructor

      static AnalyteConcentrationsPanel()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(AnalyteConcentrationsPanel), new FrameworkPropertyMetadata(typeof(AnalyteConcentrationsPanel)));
      }

      public AnalyteConcentrationsPanel()
      {
         // All six editor change events share one handler, so any edit re-serializes the whole
         // editor state rather than only the changed part.
         _container.Editor = _concentrationEditor;
         _concentrationEditor.Loaded += OnEditorLoaded;
         _concentrationEditor.FactorUpdated += OnConcentrationEditorConfigurationUpdated;
         _concentrationEditor.OperationTypeUpdated += OnConcentrationEditorConfigurationUpdated;
         _concentrationEditor.StartConcentrationsUpdated += OnConcentrationEditorConfigurationUpdated;
         _concentrationEditor.ConcentrationsChanged += OnConcentrationEditorConfigurationUpdated;
         _concentrationEditor.IsSequenceChanged += OnConcentrationEditorConfigurationUpdated;
         _concentrationEditor.UnitsChanged += OnConcentrationEditorConfigurationUpdated;

         // Runs during construction; an exception here is logged and rethrown, so the panel is
         // never created half-initialized.
         SetFixedProtocolSettings();
      }

      private void SetFixedProtocolSettings()
      {
         try
         {
            // NaN stands for an unset start concentration, matching ParseValue, which maps
            // containers without a start concentration to NaN.
            _concentrationEditor.DefaultStartConcentration = Double.NaN;
         }
         catch (Exception ex)
         {
            Log.Error("Failed to initialize fixed protocol settings.", ex);
            throw;
         }
      }

      #endregion

      #region EventHandler methods.

      private void OnEditorLoaded(object sender, RoutedEventArgs e)
      {
         // The loop runs until the queue is empty, so actions queued while it drains also run; a
         // failing action is logged and skipped without stopping the rest.
         while (Enumerable.Any(_loadedActions))
         {
            // Actions are guaranteed to be executed in the order they were queud.
            Action act = _loadedActions.Dequeue();

            try
            {
               act?.Invoke();
            }
            catch (Exception ex)
            {
               Log.Warn("MultiplexConcentrationsEditor delayed UI operation failed.", ex);
            }
         }
      }

      private void OnConcentrationEditorConfigurationUpdated(object sender, EventArgs e)
      {
         // During parsing the summary is still refreshed, but the binding keeps its original text.
         if (!_parsing)
         {
            SaveValue();
         }
         UpdateSummary();
      }

      #endregion

      #region PanelEditorFramework methods.

      public override void Initialize(string settings)
      {
         // settings must be non-null because Parse calls Split on it directly.
         PanelSettings initialSettings = PanelSettings.Parse(settings);

         _initialSettings = initialSettings;

         UpdateFixedEditorSettings();
      }

      private void UpdateFixedEditorSettings()
      {
         _concentrationEditor.StandardType = _initialSettings.StandardType;
         _concentrationEditor.FormattingType = _initialSettings.FormattingType;
         _concentrationEditor.FormattingPrecision = _initialSettings.FormattingPrecision;
      }

      public override void SetExternalContext(IExternalContext context)
      {
         base.SetExternalContext(context);
         OnContextUpdated();
      }

      protected override void HandleContextPropertyChanged(string propertyName)
      {
         if (!ContextProperties.Contains(propertyName))
         {
            return;
         }

         OnContextUpdated();
      }

      /// <summary>
      /// Each call queues a separate ApplyContext, so several context changes in a row apply the
      /// context several times, each with the latest values.
      /// </summary>
      private void OnContextUpdated()
      {
         // Context is set before editor is loaded, so delay updated.
         DispatcherOperation loadOperation = Dispatcher.BeginInvoke(new Action(ApplyContext));
      }

      protected override void OnBind()
      {
         // The read-only binding is set up before parsing so the editor's edit state matches the
         // context before values arrive.
         InitializeBinding();

         string source = GetBindingSourceString();
         ParseValue(source);
      }

      /// <summary>
      /// Create the Binding to the built-in control that corresponds to the internal indication that a cell is not editable in the grid.
      /// </summary>
      private void InitializeBinding()
      {
         if (BindingSource == null)
         {
            return;
         }

         // At this point the context should have a true IsReadOnly property.
         // Binding to it directly will keep this control in sync with it.
         Binding binding = new Binding(BindingSource.IsReadOnlyPropertyName)
         {
            Mode = BindingMode.OneWay,
            Source = BindingSource.Context
         };

         // OneWay means the editor follows the context's read-only flag but never writes its own
         // value back.
         BindingExpressionBase op = BindingOperations.SetBinding(_concentrationEditor, MultiplexConcentrationsEditor.IsReadOnlyProperty, binding);
      }

      private void ParseValue(string source)
      {
         MultiplexSettings settings = null;

         try
         {
            // A value that fails to deserialize is logged only at debug level and leaves settings
            // null, which falls through to SaveValue below.
            settings = ModelSerializer.DeserializeString<MultiplexSettings>(source);
         }
         catch (Exception ex)
         {
            Log.Debug($"Initial bound property value was not recognized (\"{source}\").", ex);
         }

         if (settings != null)
         {
            _parsing = true;

            // Presence of a factor alone selects sequence mode; otherwise the per-container
            // concentration lists are used.
            _concentrationEditor.IsSequence = settings.FactorSpecified;

            if (_concentrationEditor.IsSequence)
            {
               _concentrationEditor.Factor = settings.Factor;
               // Division is chosen only when an operation is specified and is Divide; e.g.
               // Operation = Divide with OperationSpecified = false yields Multiplication.
               _concentrationEditor.OperationType = (settings.OperationSpecified && settings.Operation == PlexesOperation.Divide) 
                  ? OperationType.Division 
                  : OperationType.Multiplication;
               // A null Container gives null StartConcentrations; an item without a start
               // concentration contributes NaN.
               _concentrationEditor.StartConcentrations = settings.Container?.Select(item => item.StartConcentrationSpecified ? item.StartConcentration : Double.NaN).ToArray();
            }
            else if (settings.Container != null)
            {
               for (int i = 0; i < settings.Container.Length; ++i)
               {
                  // Container index i maps directly to editor row i, and each item's
                  // concentrations are stored as CSV text.
                  double[] concentrations = CsvFormatter.ReadCsvToDoubles(settings.Container[i].Concentrations);

                  _concentrationEditor.SetAnalyteConcentrations(i, concentrations);
               }
            }

            // Null units become empty strings, so the array keeps one entry per container.
            _concentrationEditor.Units = settings.Container?.Select(item => item.Units ?? "").ToArray();

            _parsing = false;
         }
         // An unreadable value or one with no containers is replaced by the editor's current
         // state; a parsed value with containers is left in the binding unchanged.
         if ((settings == null) || !(settings.Container?.Any() == true))
         {
            SaveValue();
         }

         UpdateSummary();
      }

      public override void ClearBinding()
      {
         base.ClearBinding();

         // Removes the read-only binding so a detached editor no longer tracks the old context.
         BindingOperations.ClearBinding(_concentrationEditor, MultiplexConcentrationsEditor.IsReadOnlyProperty);
      }

      #endregion

      #region Editor behavior methods.

      protected override void InvokeOpeningFocus()
      {
         if (_concentrationEditor.IsLoaded)
         {
            DoFocusOperation();
         }
         else
         {
            // Runs later from OnEditorLoaded, once the editor can take focus.
            _loadedActions.Enqueue(DoFocusOperation);
         }
      }

      private void DoFocusOperation()
      {
         int rowIndex = _concentrationEditor.ActualStartConcentrations.IndexOf(Double.IsNaN);
         // Any result above 0 focuses row rowIndex + 1; 0 or a negative result focuses row 1; e.g.
         // 2 gives row 3.
         int firstEditableRowIndex = (rowIndex > 0) ? (rowIndex + 1) : 1;

         _concentrationEditor.FocusRowCell(firstEditableRowIndex);
      }

      protected override void OnDropDownOpened(EventArgs e)
      {
         _concentrationEditor.Measure(Size.Empty);
         base.OnDropDownOpened(e);
      }

      private string GetBindingSourceString()
      {
         var source = BindingSource?.Value;

         return source;
      }

      private string BuildComplexString()
      {
         // Units are indexed with the same i as ActualStartConcentrations, which sets the
         // container count, so there must be at least that many units.
         string[] reportedUnits = _concentrationEditor.ActualUnits.ToArray();


         MultiplexSettings settings;

         // Sequence mode writes the factor, the operation and every start concentration (NaN
         // included, still marked specified) with no lists; list mode writes CSV lists and no
         // start concentration.
         if (_concentrationEditor.IsSequence)
         {
            settings = new MultiplexSettings
            {
               FactorSpecified = true,
               Factor = _concentrationEditor.Factor,
               OperationSpecified = true,
               Operation = (_concentrationEditor.OperationType == OperationType.Multiplication) ? PlexesOperation.Multiply : PlexesOperation.Divide,
               Container = _concentrationEditor.ActualStartConcentrations.Select((c, i) => new MultiplexSettingsContainer
               {
                  StartConcentrationSpecified = true,
                  StartConcentration = c,
                  Concentrations = null,
                  Units = reportedUnits[i]
               }).ToArray()
            };
         }
         else
         {
            settings = new MultiplexSettings
            {
               FactorSpecified = false,
               OperationSpecified = false,
               Container = _concentrationEditor.ActualStartConcentrations.Select((c, i) => new MultiplexSettingsContainer
               {
                  Concentrations = CsvFormatter.ConvertToCsv(_concentrationEditor.GetAnalyteConcentrations(i).ToArray()),
                  StartConcentrationSpecified = false,
                  Units = reportedUnits[i]
               }).ToArray()
            };
         }

         string s = MtaSerializer.Serialize(settings, "Plexes");

         return s;
      }

      private void SaveValue()
      {
         // The string is built even without a binding; it is only stored when BindingSource
         // exists.
         string fullSeries = BuildComplexString();
         if (BindingSource != null)
         {
            BindingSource.Value = fullSeries;
         }
      }

      private void UpdateSummary()
      {
         string summary;

         if (_concentrationEditor.IsSequence)
         {
            // E.g. Division with factor 2 gives "(By Analyte with Factor: ÷ 2)".
            summary = $"(By Analyte with Factor: {GetMathOpAsString(_concentrationEditor.OperationType)} {_concentrationEditor.Factor})";
         }
         else
         {
            // One CSV segment per container, joined with '|', so two rows give "(By Analyte A|B)",
            // where A and B are each row's CSV text.
            string values = String.Join("|", _concentrationEditor.ActualStartConcentrations.Select((c, i) => CsvFormatter.ConvertToCsv(_concentrationEditor.GetAnalyteConcentrations(i).ToArray())));
            summary = $"(By Analyte {values})";
         }

         _container.Summary = summary;
      }

      private static string GetMathOpAsString(OperationType opType)
      {
         switch (opType)
         {
            case OperationType.Multiplication:
               return "x";
            case OperationType.Division:
               return "÷";
            default:
               // Any operation other than the two handled ones shows "?" rather than failing.
               return "?";
         }
      }

      #endregion

      #region Core helper methods and properties.

      private void ApplyContext()
      {
         // Both values are required; until both exist, the editor and summary stay unchanged.
         if (Context?.Layout == null || Context?.PlateIDs == null)
         {
            return;
         }

         // Setting Layout and ContainerNames can raise editor change events; the flag stops them
         // from overwriting the bound value.
         _parsing = true;
         _concentrationEditor.Layout = Context.Layout;
         _concentrationEditor.ContainerNames = Context.PlateIDs;
         _parsing = false;

         UpdateSummary();
      }

      #endregion

      #region Private Types.

      /// <summary>
      /// Holds fixed display settings parsed from a ';'-separated list of Key=Value parts.
      /// </summary>
      private class PanelSettings
      {
         private const string StandardTypePrefix = "StandardType=";
         private const string FormattingTypePrefix = "FormattingType=";
         private const string FormattingPrecisionPrefix = "FormattingPrecision=";

         private PanelSettings(int standardType, MatrixNumericalFormattingType formattingType, int formattingPrecision)
         {
            StandardType = standardType;
            FormattingType = formattingType;
            FormattingPrecision = formattingPrecision;
         }

         public static PanelSettings Parse(string settings)
         {
            string[] parts = settings.Split(';');

            // Defaults apply only when a key is absent; a present but unparsable value gets the
            // TryParse failure result, e.g. "FormattingPrecision=abc" gives 0, not 6.
            int standardType = 0;
            MatrixNumericalFormattingType formattingType = MatrixNumericalFormattingType.All;
            int formattingPrecision = 6;

            // Keys are matched by prefix, and when a key repeats, the last occurrence wins.
            foreach (var part in parts)
            {
               if (part.StartsWith(StandardTypePrefix))
               {
                  bool success = Int32.TryParse(part.Substring(StandardTypePrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out standardType);
               }
               if (part.StartsWith(FormattingTypePrefix))
               {
                  // Enum names match case-insensitively, e.g. "FormattingType=all" matches All.
                  bool success = Enum.TryParse(part.Substring(FormattingTypePrefix.Length), true, out formattingType);
               }
               if (part.StartsWith(FormattingPrecisionPrefix))
               {
                  bool success = Int32.TryParse(part.Substring(FormattingPrecisionPrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out formattingPrecision);
               }
            }

            return new PanelSettings(standardType, formattingType, formattingPrecision);
         }

         public int StandardType { get; }

         public MatrixNumericalFormattingType FormattingType { get; }

         public int FormattingPrecision { get; }
      }

      #endregion
   }
}
