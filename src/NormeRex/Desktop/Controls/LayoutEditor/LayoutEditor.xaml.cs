/*
 * Hosts the layout editor view: it binds and unbinds a provider host area, remembers the container
 * list width in user storage, and disposes its ribbon controls and data context. Container must be
 * set before the template is applied or IsPopulationMultiple changes, because both the provider
 * and the primitive storage are resolved through it. Finishing a splitter drag stores a width, and
 * a change of IsPopulationMultiple reads that width back to re-split the grid columns.
 */
namespace NormeRex.Desktop.Controls.LayoutEditor
{
    using NormeRex.Desktop.Controls.LayoutEditor.ViewModels;
    using NormeRex.PlugIns;
    using NormeRex.PlugIns.Configuration;
    using NormeRex.PlugIns.Saam;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for LayoutEditor.xaml
    /// </summary>
    public partial class LayoutEditor : UserControl, IDisposable
    {
        private const string ContainerListWidthKey = "ContainerListWidth";
        

        /// <summary>
        /// Stays null until the Container property is assigned.
        /// </summary>
        private IDependencyContainer dependencyContainer;

        /// <summary>
        /// Defaults to false; a change of value runs OnIsPopulationMultiplePropertyChanged to
        /// resize the columns.
        /// </summary>
        public static readonly DependencyProperty IsPopulationMultipleProperty =
            DependencyProperty.Register("IsPopulationMultiple", typeof(bool), typeof(LayoutEditor), new PropertyMetadata(false, OnIsPopulationMultiplePropertyChanged));
        
        

        public LayoutEditor()
        {
            InitializeComponent();            
        }

        public bool IsPopulationMultiple
        {
            get { return (bool)GetValue(IsPopulationMultipleProperty); }
            set { SetValue(IsPopulationMultipleProperty, value); }
        }                

        /// <summary>
        /// Called when property is changed: IsPopulationMultiple.
        /// </summary>
        private static void OnIsPopulationMultiplePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LayoutEditor layoutEditor = (LayoutEditor)d;
            var rootGrid = layoutEditor.layoutGrid;

            // 216 is the default passed to GetInt for when no width has been stored under
            // ContainerListWidthKey.
            var savedWidth = layoutEditor.PrimitiveStorage.User.MAD.LayoutEditor.GetInt(ContainerListWidthKey, 216);
            var containerColumn = rootGrid.ColumnDefinitions[0];
            var plateColumn = rootGrid.ColumnDefinitions[2];

            // Giving the plate column a star weight equal to the grid's pixel width makes the star
            // total track the pixel total, so the saved pixel width can be turned into a star
            // weight below.
            plateColumn.Width = new GridLength(rootGrid.ActualWidth, GridUnitType.Star);
            var totalRelativeWidth = plateColumn.Width.Value + containerColumn.Width.Value;
            var totalWidth = plateColumn.ActualWidth + containerColumn.ActualWidth;

            // Scales pixels to star weight by total weight over total rendered pixels; for example
            // a saved 216 with weights summing 1000 over 800 pixels gives 270, and the plate
            // column takes the remaining 730.
            var newValue = savedWidth * totalRelativeWidth / totalWidth;
            containerColumn.Width = new GridLength(newValue, GridUnitType.Star);
            plateColumn.Width = new GridLength(totalRelativeWidth - newValue, GridUnitType.Star);
        }
               
        public IDependencyContainer Container
        {
            get
            {
                return dependencyContainer;
            }
            set
            {
                dependencyContainer = value;
            }
        }

        private ISaamProvider SaamProvider
        {
            get { return Container.Resolve<ISaamProvider>(); }
        }

        private IPrimitiveStorage PrimitiveStorage
        {
            get { return Container.Resolve<IPrimitiveStorage>(); }
        }

        /// <summary>
        /// Binds controls within the control's template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var saamProvider = SaamProvider;
            // With no provider resolved, the host area is left unbound and nothing else happens.
            if (saamProvider == null)
            {
                return;
            }

            saamProvider.BindHost(saamHost);
        }

        /// <summary>
        /// Handles the OnDragCompleted event of the ColumnSplitter control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.Windows.Controls.Primitives.DragCompletedEventArgs" /> instance containing the event data.</param>
        private void ContainerPlateSplitter_OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The stored width is the plate view's rendered width plus the horizontal drag, raised
            // to MinWidth when it falls below it.
            var newValue = plateView.RenderedWidth + e.HorizontalChange;
            if (newValue < plateView.MinWidth)
            {
                newValue = plateView.MinWidth;
            }

            // The cast truncates any fraction before the value is stored.
            PrimitiveStorage.User.MAD.LayoutEditor.SetInt(ContainerListWidthKey, (int)newValue);
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            var saamProvider = SaamProvider;
            if (saamProvider != null)
            {
                // Undoes the BindHost call made when the template was applied.
                saamProvider.UnBindHost(saamHost);
            }

            // Each ribbon element is disposed only when its field is non-null.
            firstRibbonBar?.Dispose();
            firstRibbonButton?.Dispose();
            fifthRibbonButton?.Dispose();
            secondRibbonButton?.Dispose();
            thirdRibbonButton?.Dispose();
            fourthRibbonButton?.Dispose();
            secondRibbonBar?.Dispose();                        
            firstRibbonToggleButton?.Dispose();
            secondRibbonToggleButton?.Dispose();

            // The data context is disposed only if it implements IDisposable; otherwise it is left
            // alone.
            var disposable = DataContext as IDisposable;
            disposable?.Dispose();
        }
    }
}
