/*
 * Edits one expression per sample type in a two-column table and stores the result as a serialized
 * string in a bound property. The rows come from the Layout property of the external context, read
 * by reflection. UpdateTableFromLayout fills the table on the dispatcher. It seeds each row from
 * the bound value through LoadExpressions, so SetupValueBinding must already have run for stored
 * expressions to appear. Table edits restart the delay engine, and its Elapsed handler runs
 * ApplyTableData on the dispatcher thread to refresh the summary and write the value. _isUpdating
 * keeps programmatic fills from triggering that path, and _sampleTypeIds maps table row indexes
 * back to sample type ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Data;
using NormeRex.Data.Layout;
using NormeRex.Data.Xml;
using NormeRex.Desktop.PropertyEditor.EditorControls;
using NormeRex.Desktop.SeriesTableEditor.Common;
using NormeRex.MatrixTransform.EditorControl.Helpers;
using NormeRex.PlugIns.Interfaces.Desktop;

namespace NormeRex.Desktop.Analysis.Controls
{
   /// <summary>
   /// Lets the user specify a per sample type expression in a spreadsheet control.
   /// </summary>
   /// <remarks>
   /// <para>Serialize the property value using <see cref="MatrixTransformAnalysisSerializer"/>.</para>
   /// </remarks>
   public class SampleTypesPropertyEditorControl : PanelCustomPropertyEditorControlBase
   {
      private const string LayoutPropertyName = "Layout";
      private const string ExpressionText = "Expression";
      /// <summary>
      /// Rows holding exactly this text are left out when saving, and it is the fallback for every
      /// row and for the default when no stored entry exists.
      /// </summary>
      private const string EmptyExpression = "x";

      /// <summary>
      /// Read from the stored entry with Type 0 and written back unchanged as the first saved item;
      /// the table never shows or edits it.
      /// </summary>
      private string _defaultExpression;
      /// <summary>
      /// True while UpdateTableFromLayout fills the table, so the DataChanged events it causes are
      /// ignored.
      /// </summary>
      private bool _isUpdating;
      private string _valuePropertyName;
      private object _context;
      /// <summary>
      /// Row index to sample type id, in table order; null until the first successful fill, and
      /// saving is skipped unless its count matches the table's row count.
      /// </summary>
      private List<int> _sampleTypeIds;
      private IExternalContext _externalContext;

      static SampleTypesPropertyEditorControl()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(SampleTypesPropertyEditorControl),
            new FrameworkPropertyMetadata(typeof(SampleTypesPropertyEditorControl)));
      }

      private readonly DelayOperationEngine _delayEngine = new DelayOperationEngine(300d);
      private readonly SeriesTableEditor.SeriesTableEditor _tableEditor = new SeriesTableEditor.SeriesTableEditor();

      public SampleTypesPropertyEditorControl()
      {
         _delayEngine.Elapsed += OnDelayElapsed;
      }

      public override void Initialize(string settings)
      {
         // The settings string is not used; the table is configured and then filled from the
         // current layout, if any.
         InitializeTableEditor();
         UpdateTableFromLayout();
      }

      public override void SetExternalContext(IExternalContext externalContext)
      {
         // Detaching from the previous context first keeps a replaced context from still driving
         // table refreshes.
         if (_externalContext != null)
         {
            _externalContext.PropertyChanged -= OnExternalContextPropertyChanged;
         }
         _externalContext = externalContext;
         if (_externalContext != null)
         {
            _externalContext.PropertyChanged += OnExternalContextPropertyChanged;
         }
         UpdateTableFromLayout();
      }

      public override void SetupValueBinding(object context, string valuePropertyName, bool isWritable)
      {
         _valuePropertyName = valuePropertyName;
         _context = context;
      }

      public override void SetupSingleSelectionBinding(object context, string collectionPropertyName, string selectedIndexPropertyName)
      {
         throw new NotSupportedException(string.Empty);
      }

      public override void ClearValueBinding()
      {
         _valuePropertyName = null;
         _context = null;
      }

      public override bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
      {
         // No validation is done here; every value is accepted.
         errorMessage = null;
         return true;
      }

      public override void InvokeOpeningFocus()
      {
      }

      #region Overrides of PanelCustomPropertyEditorControlBase

      protected override DataContainerBase SetupDataContainer()
      {
         return new DataContainer(_tableEditor);
      }

      #endregion

      private void InitializeTableEditor()
      {
         _tableEditor.SeriesDisabled = true;
         _tableEditor.LeftColumnTitle = "Sample Type";
         _tableEditor.RightColumnTitle = ExpressionText;
         // Removing before adding keeps repeated Initialize calls from attaching the handler more
         // than once.
         _tableEditor.DataChanged -= TableEditorOnDataChanged;
         _tableEditor.DataChanged += TableEditorOnDataChanged;
      }

      private void TableEditorOnDataChanged(object sender, EventArgs eventArgs)
      {
         if (!_isUpdating)
         {
            _delayEngine.Restart(null);
         }
      }

      private void OnDelayElapsed(object state)
      {
         Action action = ApplyTableData;
         // Elapsed may arrive off the dispatcher thread, and ApplyTableData touches the table and
         // container, so it runs directly only on the dispatcher thread and is queued otherwise.
         if (Thread.CurrentThread == Dispatcher.Thread)
         {
            action();
            return;
         }
         Dispatcher.BeginInvoke(action);
      }

      private LayoutDetails.Layout GetLayout()
      {
         return _externalContext == null
            ? null
            : ReflectionHelper.GetPropertyValue<LayoutDetails.Layout>(_externalContext, LayoutPropertyName);
      }

      private void UpdateTableFromLayout()
      {
         // The layout is read before queuing; when it is null the queued work returns and the
         // table keeps whatever rows it already had.
         var layout = GetLayout();
         Dispatcher.BeginInvoke(new Action(() =>
         {
            if (layout == null)
            {
               return;
            }

            _sampleTypeIds = new List<int>();
            _isUpdating = true;

            // Sample types marked UnusedType get no row.
            var expressions = LoadExpressions(
               layout.SampleTypes
                  .Where(sampleType => sampleType.Id != LayoutDetails.UnusedType)
                  .Select(sampleType => sampleType.Id)
                  .ToList(),
               out _defaultExpression);

            // Names, colors, values and the ids saved below all enumerate the same dictionary, so
            // row i of each column belongs to the same sample type id.
            var names = expressions.Select(pair => layout.GetSampleType(pair.Key, false)?.Name);
            var colors = expressions.Select(pair => layout.GetSampleTypeColorName(pair.Key));
            var values = expressions.Values.Select(ExpressionHelper.TranslateFromInvariantToCurrent).ToList();

            _tableEditor.NumRows = expressions.Count;
            _tableEditor.LeftColumnType = LeftColumnType.Text;
            _tableEditor.LeftColumnColors = string.Join(",", colors);
            _tableEditor.LeftColumnData = string.Join(",", names);
            _tableEditor.RightColumnData = values;
            _sampleTypeIds = expressions.Keys.ToList();
            _isUpdating = false;
            // Restarted after _isUpdating is cleared, so the summary and bound value are
            // recomputed once from the freshly loaded table.
            _delayEngine.Restart(null);
         }));
      }

      private void UpdateValue(string[] expressions)
      {
         var layout = GetLayout();
         // A row count that differs from the id list means the table and ids are out of step, so
         // nothing is written.
         if (_sampleTypeIds == null || layout == null || expressions.Length != _sampleTypeIds.Count)
         {
            return;
         }

         var expressionsById = new Dictionary<int, string>();
         // Example: ids [1, 2, 3] with expressions ["x", "2*x", "x"] keep only {2: "2*x"}, giving
         // items [Type 0 default, Type 2 "2*x"].
         for (int index = 0; index < _sampleTypeIds.Count; index++)
         {
            if (!expressions[index].Equals(EmptyExpression))
            {
               expressionsById.Add(_sampleTypeIds[index], expressions[index]);
            }
         }

         var items = new List<MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleTypeExpression>
         {
            new MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleTypeExpression { Type = 0, Value = _defaultExpression }
         };
         items.AddRange(expressionsById.Select(pair =>
            new MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleTypeExpression { Type = pair.Key, Value = pair.Value }));

         // The items are built first, but without a bound context and property name nothing is
         // stored.
         if (_context == null || _valuePropertyName == null)
         {
            return;
         }

         PropertyInfo property = _context.GetType().GetProperty(_valuePropertyName);
         if (property == null)
         {
            return;
         }

         // The serialized string replaces the whole bound value, so rows dropped as "x" disappear
         // from it.
         string serialized = MatrixTransformAnalysisSerializer.SerializeItems(items.ToArray(), ExpressionText);
         property.SetValue(_context, serialized, null);
      }

      private void UpdateSummary(string[] expressions)
      {
         var layout = GetLayout();
         if (layout == null)
         {
            return;
         }

         // Unlike the saved value, the summary lists every row, including those still "x", as
         // "Name:expression", for example "Blank:2*x".
         var summaryItems = _sampleTypeIds.Select((id, index) =>
            string.Format("{0}:{1}", layout.GetSampleType(id, false)?.Name, expressions[index]));
         _container.Summary = ExpressionHelper.TranslateInvariantListToCurrentCultureSummary(summaryItems);
      }

      private void OnExternalContextPropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName == LayoutPropertyName)
         {
            UpdateTableFromLayout();
         }
      }

      private Dictionary<int, string> LoadExpressions(IEnumerable<int> sampleTypeIds, out string defaultExpression)
      {
         defaultExpression = EmptyExpression;
         // Distinct is needed because ToDictionary throws on duplicate keys.
         var expressions = sampleTypeIds.Distinct().ToDictionary(id => id, id => EmptyExpression);

         if (_context != null && !string.IsNullOrEmpty(_valuePropertyName))
         {
            PropertyInfo property = _context.GetType().GetProperty(_valuePropertyName);
            if (property != null)
            {
               var items = MatrixTransformAnalysisSerializer.DeserializeItems<MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleTypeExpression>(
                  property.GetValue(_context, null) as string);
               // When the deserializer returns null, every row and the default stay at the empty
               // expression.
               if (items == null)
               {
                  return expressions;
               }

               foreach (var item in items)
               {
                  // Stored entries whose type is not a row of the current layout are logged and
                  // otherwise ignored.
                  if (expressions.ContainsKey(item.Type))
                  {
                     expressions[item.Type] = item.Value;
                  }
                  else
                  {
                     Logger.Write.Warn(string.Format("Protocol does not contain sample type with id {0}.", item.Type));
                  }
               }

               // If several entries have Type 0, the last one wins; with none, the default falls
               // back to the empty expression.
               defaultExpression = items.LastOrDefault(item => item.Type == 0)?.Value ?? EmptyExpression;
            }
         }

         return expressions;
      }

      private void ApplyTableData()
      {
         // Table text is converted from the current culture to invariant form before summarising
         // and saving, the reverse of the conversion used when filling the table.
         string[] expressions = _tableEditor.GetRightColumnData()
            .Select(ExpressionHelper.TranslateFromCurrentToInvariant)
            .ToArray();
         UpdateSummary(expressions);
         UpdateValue(expressions);
      }

      /// <summary>
      /// Hands the shared table editor to the base class through the container built in
      /// SetupDataContainer, exposed as Editor.
      /// </summary>
      protected class DataContainer : DataContainerBase
      {
         private readonly SeriesTableEditor.SeriesTableEditor _editor;

         public DataContainer(SeriesTableEditor.SeriesTableEditor editor)
         {
            _editor = editor;
         }

         public SeriesTableEditor.SeriesTableEditor Editor
         {
            get { return _editor; }
         }
      }
   }
}
