/*
 * Exposes the editor's bindable settings as dependency property wrappers and reacts to their
 * changes through static callbacks, each of which casts the sender back to the editor and calls
 * its instance methods to refresh visuals, tabs, the chart or the container collection. A few
 * private properties give short names to services resolved from the DI container and to fields
 * held elsewhere in the class. IContainerSelector.SelectContainers sets ContainerIDs and
 * ContainerSubset with SetCurrentValue while a suppression flag is raised, so both change
 * callbacks skip their collection refresh. The end event executor property moves the InnerEvent
 * subscription from the old executor to the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Charting;
using NormeRex.Common.Desktop;
using NormeRex.Common.Desktop.ApplicationHelpers;
using NormeRex.Data;
using NormeRex.Data.Assays;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.Configuration;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Interfaces.Analysis;

namespace NormeRex.Desktop.MeasurementsEditor
{
    public partial class MeasurementsEditor : DiCustomControl, IContainerSelector, IDisposable
    {
        /// <summary>
        /// Returns null instead of throwing when no implementation is registered, so callers must
        /// null-check the result before use.
        /// </summary>
        private ITransformScaleOperations ScaleOperations
        {
            get
            {
                if (!Container.IsRegistered<ITransformScaleOperations>())
                    return null;
                return Container.Resolve<ITransformScaleOperations>();
            }
        }

        /// <summary>
        /// Unlike ScaleOperations there is no registration check, so this resolves from the
        /// container on every access.
        /// </summary>
        private ILocalSettingsProvider Settings => Container.Resolve<ILocalSettingsProvider>();

        /// <summary>
        /// Uses the DataContext's notifier when the DataContext implements IHasProgressNotification
        /// and supplies a non-null one; otherwise it falls back to the local progressNotifier
        /// field.
        /// </summary>
        private NormeRex.Common.Desktop.IProgressNotification ProgressNotification
            => (DataContext as NormeRex.Common.Desktop.IHasProgressNotification)?.ProgressNotification ?? progressNotifier;

        /// <summary>
        /// The pad view is locked when either the whole editor or just the pad data is read-only.
        /// </summary>
        private bool PadViewIsReadOnly => IsReadOnly || IsPadDataReadOnly;

        /// <summary>
        /// True only if at least one matrix passes IsTypeFiveMatrix; a null SupportedMeasurements,
        /// null Matrices or an empty list all give false.
        /// </summary>
        private bool PlateViewSingleMatrixEditEnabled
            => SupportedMeasurements?.Matrices?.Any(IsTypeFiveMatrix) ?? false;

        /// <summary>
        /// Returns the editorBinder field itself, so a Refresh through this name acts on the same
        /// object.
        /// </summary>
        private ContainerCollection ContainerCollection => editorBinder;

        /// <summary>
        /// Raised only around the two SetCurrentValue calls in SelectContainers; the ContainerIDs
        /// and ContainerSubset callbacks read it to skip their refresh.
        /// </summary>
        private bool SuppressContainerIDsCallback
        {
            get => isDisposed;
            set => isDisposed = value;
        }

        /// <summary>
        /// Hands out the pendingDataPoints list itself, not a copy, so any change made through
        /// Flags shows up in that field.
        /// </summary>
        private List<DataPointReference> Flags => pendingDataPoints;

        /// <summary>
        /// Like the other public wrappers below, this only forwards to GetValue and SetValue; the
        /// direct cast requires the property's registered default to be a bool, because a null
        /// value would fail to unbox.
        /// </summary>
        public bool IsPreviewLayout
        {
            get => (bool)GetValue(IsPreviewLayoutProperty);
            set => SetValue(IsPreviewLayoutProperty, value);
        }

        public bool DisplaySingleMatrixHeader
        {
            get => (bool)GetValue(DisplaySingleMatrixHeaderProperty);
            set => SetValue(DisplaySingleMatrixHeaderProperty, value);
        }

        /// <summary>
        /// The chart reload is skipped until chartControl has been created, so name changes made
        /// before that point trigger nothing here.
        /// </summary>
        private static void OnSampleNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)d;
            if (editor.chartControl != null)
                editor.ReloadChartTabIfSelected();
        }

        public SampleDataCollection SampleNames
        {
            // When no value is set, a new empty collection is returned but never stored, so items
            // added to that instance are lost.
            get => (SampleDataCollection)GetValue(SampleNamesProperty) ?? new SampleDataCollection();
            set => SetValue(SampleNamesProperty, value);
        }

        /// <summary>
        /// Any change to the allowed flag, including a switch to true, turns the multiple plate
        /// view off.
        /// </summary>
        private static void OnIsMultiplePlateAllowedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)d;
            if (editor.IsMultiplePlateView)
                editor.IsMultiplePlateView = false;
        }

        public bool IsMultiplePlateAllowed
        {
            get => (bool)GetValue(IsMultiplePlateAllowedProperty);
            set => SetValue(IsMultiplePlateAllowedProperty, value);
        }

        public bool IsMultiplePlateView
        {
            get => (bool)GetValue(IsMultiplePlateViewProperty);
            set => SetValue(IsMultiplePlateViewProperty, value);
        }

        public bool IsMultipleFieldPlateView
        {
            get => (bool)GetValue(IsMultipleFieldPlateViewProperty);
            set => SetValue(IsMultipleFieldPlateViewProperty, value);
        }

        public SupportedMeasurements SupportedMeasurements
        {
            get => (SupportedMeasurements)GetValue(SupportedMeasurementsProperty);
            set => SetValue(SupportedMeasurementsProperty, value);
        }

        public BaseLayout Layout
        {
            get => (BaseLayout)GetValue(LayoutProperty);
            set => SetValue(LayoutProperty, value);
        }

        public Containers<double> Containers
        {
            get => (Containers<double>)GetValue(ContainersProperty);
            set => SetValue(ContainersProperty, value);
        }

        public FieldContainers FieldContainers
        {
            get => (FieldContainers)GetValue(FieldContainersProperty);
            set => SetValue(FieldContainersProperty, value);
        }

        public List<uint> SelectedFieldContainerIndexes
        {
            get => (List<uint>)GetValue(SelectedFieldContainerIndexesProperty);
            set => SetValue(SelectedFieldContainerIndexesProperty, value);
        }

        public bool IsFieldDataReadOnly
        {
            get => (bool)GetValue(IsFieldDataReadOnlyProperty);
            set => SetValue(IsFieldDataReadOnlyProperty, value);
        }

        /// <summary>
        /// A change to the pad-only read-only flag feeds PadViewIsReadOnly, so the visual state is
        /// recomputed.
        /// </summary>
        private static void IsPadDataReadOnlyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((MeasurementsEditor)d).SetVisualProperties();

        public bool IsPadDataReadOnly
        {
            get => (bool)GetValue(IsPadDataReadOnlyProperty);
            set => SetValue(IsPadDataReadOnlyProperty, value);
        }

        public string PadViewErrorSummary
        {
            get => (string)GetValue(PadViewErrorSummaryProperty);
            set => SetValue(PadViewErrorSummaryProperty, value);
        }

        public bool HasPadViewErrors
        {
            get => (bool)GetValue(HasPadViewErrorsProperty);
            set => SetValue(HasPadViewErrorsProperty, value);
        }

        public string FieldErrorSummary
        {
            get => (string)GetValue(FieldErrorSummaryProperty);
            set => SetValue(FieldErrorSummaryProperty, value);
        }

        public bool HasFieldErrors
        {
            get => (bool)GetValue(HasFieldErrorsProperty);
            set => SetValue(HasFieldErrorsProperty, value);
        }

        private static void IsReadOnlyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((MeasurementsEditor)d).SetVisualProperties();

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public int SelectedTabIndex
        {
            get => (int)GetValue(SelectedTabIndexProperty);
            set => SetValue(SelectedTabIndexProperty, value);
        }

        public IEnumerable<MetaData> Meta
        {
            get => (IEnumerable<MetaData>)GetValue(MetaProperty);
            set => SetValue(MetaProperty, value);
        }

        /// <summary>
        /// The font is pushed only if sourceTextView already exists; otherwise this callback does
        /// nothing.
        /// </summary>
        private static void OnDataFontFamilyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)d;
            if (editor.sourceTextView != null)
                editor.sourceTextView.DataFontFamily = editor.DataFontFamily;
        }

        public System.Windows.Media.FontFamily DataFontFamily
        {
            get => (System.Windows.Media.FontFamily)GetValue(DataFontFamilyProperty);
            set => SetValue(DataFontFamilyProperty, value);
        }

        public ICommand UserInputCommand
        {
            get => (ICommand)GetValue(UserInputCommandProperty);
            set => SetValue(UserInputCommandProperty, value);
        }

        /// <summary>
        /// Despite its name, this callback rebuilds the container tab.
        /// </summary>
        private static void OnIsKineticGridAllowedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((MeasurementsEditor)d).UpdateContainerTab();

        public bool IsChartAllowed
        {
            get => (bool)GetValue(IsChartAllowedProperty);
            set => SetValue(IsChartAllowedProperty, value);
        }

        private static void OnIsSourceTabAllowedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((MeasurementsEditor)d).UpdateSourceTabVisibility();

        public bool IsSourceTabAllowed
        {
            get => (bool)GetValue(IsSourceTabAllowedProperty);
            set => SetValue(IsSourceTabAllowedProperty, value);
        }

        public string MeasurementsSource
        {
            get => (string)GetValue(MeasurementsSourceProperty);
            set => SetValue(MeasurementsSourceProperty, value);
        }

        private static void OnIsContainerIDsTabAllowedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((MeasurementsEditor)d).UpdateContainerIdsTabVisibility();

        public bool IsContainerIDsTabAllowed
        {
            get => (bool)GetValue(IsContainerIDsTabAllowedProperty);
            set => SetValue(IsContainerIDsTabAllowedProperty, value);
        }

        /// <summary>
        /// Clears the container IDs tab's row visibility before anything else and starts a reload
        /// on every change. The combo boxes and item controls are rebuilt only when the IDs editor
        /// exists and the new value is non-null.
        /// </summary>
        private static void OnContainerIDsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)d;
            editor.rowVisibility[ContainerIdsTabIndex] = false;
            if (editor.containerIdsEditor != null && e.NewValue != null)
            {
                editor.UpdatePlateComboItems();
                editor.UpdateContainerComboItems();
                editor.UpdateItemControls();
            }

            // The task is discarded, so the callback does not wait for the reload and does not
            // observe its exceptions.
            _ = editor.ReloadAsync();
            // When SelectContainers is the caller, the container collection is not refreshed, but
            // the reload and the visibility reset above still run.
            if (editor.SuppressContainerIDsCallback)
                return;

            editor.ContainerCollection.Refresh();
        }

        /// <summary>
        /// Both values are set with SetCurrentValue, so any bindings on these properties stay in
        /// place. The flag is cleared straight after, so later changes from any other source
        /// refresh the collection again.
        /// </summary>
        void IContainerSelector.SelectContainers(IEnumerable<string> containerIds, string containerSubset)
        {
            SuppressContainerIDsCallback = true;
            SetCurrentValue(ContainerIDsProperty, containerIds);
            SetCurrentValue(ContainerSubsetProperty, containerSubset);
            SuppressContainerIDsCallback = false;
        }

        public IEnumerable<string> ContainerIDs
        {
            get => (IEnumerable<string>)GetValue(ContainerIDsProperty);
            set => SetValue(ContainerIDsProperty, value);
        }

        /// <summary>
        /// Keeps the child editor's read-only state in step, but only once that editor exists.
        /// </summary>
        private static void OnIsContainerIDsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)d;
            if (editor.containerIdsEditor != null)
                editor.containerIdsEditor.IsReadOnly = editor.IsContainerIDsReadOnly;
        }

        public bool IsContainerIDsReadOnly
        {
            get => (bool)GetValue(IsContainerIDsReadOnlyProperty);
            set => SetValue(IsContainerIDsReadOnlyProperty, value);
        }

        /// <summary>
        /// The same suppression flag as for ContainerIDs stops a second refresh while
        /// SelectContainers assigns both values.
        /// </summary>
        private static void OnContainerSubsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (MeasurementsEditor)d;
            if (editor.SuppressContainerIDsCallback)
                return;

            editor.ContainerCollection.Refresh();
        }

        public string ContainerSubset
        {
            get => (string)GetValue(ContainerSubsetProperty);
            set => SetValue(ContainerSubsetProperty, value);
        }

        private static void OnIsDataFieldTabAllowedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((MeasurementsEditor)d).UpdateFieldVisibility();

        public bool IsDataFieldTabAllowed
        {
            get => (bool)GetValue(IsDataFieldTabAllowedProperty);
            set => SetValue(IsDataFieldTabAllowedProperty, value);
        }

        /// <summary>
        /// Detaching from the old executor first keeps the handler from staying subscribed to a
        /// replaced executor. Values that are not an InnerEventExecutor become null through the as
        /// casts and are then ignored.
        /// </summary>
        private static void EndEventExecutorChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var editor = (MeasurementsEditor)dependencyObject;
            editor.DetachEndEventExecutor(dependencyPropertyChangedEventArgs.OldValue as InnerEventExecutor);
            if (dependencyPropertyChangedEventArgs.NewValue == null)
                return;

            editor.AttachInnerEventExecutor(dependencyPropertyChangedEventArgs.NewValue as InnerEventExecutor);
        }

        /// <summary>
        /// Each call adds one more subscription, so attaching the same executor twice makes the
        /// handler run twice for each event.
        /// </summary>
        private void AttachInnerEventExecutor(InnerEventExecutor executor)
        {
            if (executor == null)
                return;

            executor.InnerEvent += EventExecutorOnInnerEvent;
        }
    }
}
