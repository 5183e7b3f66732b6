/*
 * Edits a composite binding whose first source holds serialized sample data shown in the table
 * editor's right column and whose second holds one units string. Initialize turns on the table's
 * single-units editor and routes its changes to OnDataChanged; LoadBoundValues and SaveBoundValues
 * move values between the two sources and the table.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Series;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
   public class PlateConcentrationsPanel : SeriesPanelBase<ICompositeBinding>
   {
      #region Constructor

      static PlateConcentrationsPanel()
      {
         DefaultStyleKeyProperty.OverrideMetadata(typeof(PlateConcentrationsPanel), new FrameworkPropertyMetadata(typeof(PlateConcentrationsPanel)));
      }

      public PlateConcentrationsPanel()
      {
      }

      #endregion

      #region PanelEditorFramework methods.

      /// <summary>
      /// Bindings are read by position: index 0 is sample data and index 1 is units; a source of
      /// another type yields null.
      /// </summary>
      private IBindingSource<string> SampleDataSource => BindingSource?.Bindings[0] as IBindingSource<string>;

      private IBindingSource<string> UnitsSource => BindingSource?.Bindings[1] as IBindingSource<string>;

      public override void Initialize(string settings)
      {
         base.Initialize(settings);

         _tableEditor.IncludeSingleUnitsEditor = true;
         _tableEditor.SingleUnitsChanged += OnDataChanged;
      }

      protected override void LoadBoundValues()
      {
         if (BindingSource == null)
         {
            return;
         }

         // A missing sample-data source passes null to DeserializeSampleData.
         _tableEditor.RightColumnData = DeserializeSampleData(SampleDataSource?.Value);
         _tableEditor.SingleUnits = UnitsSource?.Value;
      }

      protected override void SaveBoundValues()
      {
         if (BindingSource == null)
         {
            return;
         }

         string[] sampleData = _tableEditor.GetRightColumnData();
         SampleDataSource.Value = SerializeSampleData(sampleData);
         UnitsSource.Value = GetBindingUnitsValue();
      }

      private string GetBindingUnitsValue()
      {
         string units = _tableEditor.SingleUnits;

         // Empty units are stored as null, so a cleared units editor writes null rather than an
         // empty string.
         if (!String.IsNullOrEmpty(units))
         {
            return units;
         }

         return null;
      }

      #endregion
   }
}
