namespace NormeRex.UserLayout.Selector
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using LayoutRendering;
    using PlugIns.LayoutRendering;
    using Common;
    using UserLayout = NormeRex.Data.Layout.LayoutDetails.BaseLayout;

    /// <summary>
    /// Displays a selectable grid of preview images for a collection of user layouts.
    /// </summary>
    public class UserLayoutSelectorControl : Control
    {
        #region Dependency Properties
        public static readonly DependencyProperty ItemsProperty;
        public static readonly DependencyProperty ItemCaptionsProperty;
        public static readonly DependencyProperty LockInfoProperty;
        public static readonly DependencyProperty SelectedItemIndexProperty;
        public static readonly DependencyProperty RowsProperty;
        public static readonly DependencyProperty ColumnsProperty;
        public static readonly DependencyProperty SizingMethodProperty;
        public static readonly DependencyProperty PositionTypeProperty;
        public static readonly DependencyProperty FactorDisplayProperty;
        public static readonly DependencyProperty MinimumPreviewFontSizeProperty;
        public static readonly DependencyProperty PreviewModeProperty;
        public static readonly DependencyProperty ItemsBorderProperty;
        public static readonly DependencyProperty ItemsMarginProperty;
        public static readonly DependencyProperty UsePositionHeadersProperty;
        public static readonly RoutedEvent ItemLeftDoubleClickedEvent;
        public static readonly RoutedEvent SelectedItemChangedEvent;
        #endregion

        #region Instance Variables
        //The list box from the control template that hosts the items
        private ListBox _mainListBox;

        //An instance of the RenderFacade class
        private readonly ILayoutRenderer renderFacade = new RenderFacade();
        #endregion

        #region Constructor
        static UserLayoutSelectorControl()
        {
            // Every property shares one callback. Any change except the selection leads to a
            // settings comparison and possibly a full rebuild.
            ItemsProperty = DependencyProperty.Register("Items",
                                                        typeof (IEnumerable<UserLayout>),
                                                        typeof (UserLayoutSelectorControl),
                                                        new FrameworkPropertyMetadata(null,
                                                            FrameworkPropertyMetadataOptions.None,
                                                            OnPropertyChanged));
            ItemCaptionsProperty = DependencyProperty.Register("ItemCaptions",
                                                        typeof (IEnumerable<string>), typeof (UserLayoutSelectorControl),
                                                        new FrameworkPropertyMetadata(null,
                                                            FrameworkPropertyMetadataOptions.None,
                                                            OnPropertyChanged));
            LockInfoProperty = DependencyProperty.Register("LockInfo",
                                                            typeof(IEnumerable<bool>),typeof(UserLayoutSelectorControl),
                                                            new FrameworkPropertyMetadata(null,
                                                                FrameworkPropertyMetadataOptions.None,
                                                                OnPropertyChanged));
            // The default of -1 means no item is selected.
            SelectedItemIndexProperty = DependencyProperty.Register("SelectedItemIndex",
                                                        typeof (int), typeof (UserLayoutSelectorControl),
                                                        new FrameworkPropertyMetadata(-1,
                                                            FrameworkPropertyMetadataOptions.None,
                                                            OnPropertyChanged));
            RowsProperty = DependencyProperty.Register("Rows",
                                                       typeof (int?), typeof (UserLayoutSelectorControl),
                                                       new FrameworkPropertyMetadata(0,
                                                           FrameworkPropertyMetadataOptions.None,
                                                           OnPropertyChanged));
            // Columns alone also invalidates measure, arrange and render on top of the shared
            // rebuild callback.
            ColumnsProperty = DependencyProperty.Register("Columns",
                                                       typeof (int), typeof (UserLayoutSelectorControl),
                                                       new FrameworkPropertyMetadata(1,
                                                           FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                           FrameworkPropertyMetadataOptions.AffectsArrange |
                                                           FrameworkPropertyMetadataOptions.AffectsRender,
                                                           OnPropertyChanged));
            SizingMethodProperty = DependencyProperty.Register("SizingMethod",
                                                               typeof (ItemSizingMethod), typeof (UserLayoutSelectorControl),
                                                               new FrameworkPropertyMetadata(ItemSizingMethod.FixedWidth3By2,
                                                                   FrameworkPropertyMetadataOptions.None,
                                                                   OnPropertyChanged));
            PositionTypeProperty = DependencyProperty.Register("PositionType",
                                                               typeof (PositionType),
                                                               typeof (UserLayoutSelectorControl),
                                                               new FrameworkPropertyMetadata(PositionType.Circle,
                                                                   FrameworkPropertyMetadataOptions.None,
                                                                   OnPropertyChanged));
            FactorDisplayProperty = DependencyProperty.Register("FactorDisplay",
                                                               typeof (FactorDisplay),
                                                               typeof (UserLayoutSelectorControl),
                                                               new FrameworkPropertyMetadata(FactorDisplay.BracketedRatio,
                                                                   FrameworkPropertyMetadataOptions.None,
                                                                   OnPropertyChanged));
            // The default of 0 is passed unchanged to each item's render settings.
            MinimumPreviewFontSizeProperty = DependencyProperty.Register("MinimumPreviewFontSize",
                                                                typeof(float),
                                                                typeof(UserLayoutSelectorControl),
                                                                new FrameworkPropertyMetadata(0.0f,
                                                                    FrameworkPropertyMetadataOptions.None,
                                                                    OnPropertyChanged));
            PreviewModeProperty = DependencyProperty.Register("PreviewMode",
                                                              typeof (PreviewMode),
                                                              typeof (UserLayoutSelectorControl),
                                                              new FrameworkPropertyMetadata(PreviewMode.MultiOnly,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  OnPropertyChanged));
            ItemsBorderProperty = DependencyProperty.Register("ItemsBorder",
                                                              typeof (double),
                                                              typeof (UserLayoutSelectorControl),
                                                              new FrameworkPropertyMetadata(0.0,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  OnPropertyChanged));
            ItemsMarginProperty = DependencyProperty.Register("ItemsMargin",
                                                              typeof (double),
                                                              typeof (UserLayoutSelectorControl),
                                                              new FrameworkPropertyMetadata(0.0,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  OnPropertyChanged));
            UsePositionHeadersProperty = DependencyProperty.Register("UsePositionHeaders",
                                                              typeof(bool),
                                                              typeof(UserLayoutSelectorControl),
                                                              new FrameworkPropertyMetadata(true,
                                                                  FrameworkPropertyMetadataOptions.None,
                                                                  OnPropertyChanged));
            // This bubbles, so ancestors can handle double-clicks without a direct reference to
            // this control.
            ItemLeftDoubleClickedEvent = EventManager.RegisterRoutedEvent(
                "ItemLeftDoubleClicked",
                RoutingStrategy.Bubble,
                typeof(ItemLeftDoubleClickedEventHandler),
                typeof(UserLayoutSelectorControl));

            // This is raised from the deferred property callback, so handlers run after the change
            // has already been applied.
            SelectedItemChangedEvent = EventManager.RegisterRoutedEvent(
                "SelectedItemChanged",
                RoutingStrategy.Bubble,
                typeof(SelectedItemChangedEventHandler),
                typeof(UserLayoutSelectorControl));

            // The control's look comes entirely from its default style. The template found there
            // must supply "MainListBox" and "ImageGrid".
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UserLayoutSelectorControl),
                                      new FrameworkPropertyMetadata(typeof(UserLayoutSelectorControl)));
        }

        /// <summary>
        /// This is the delay engine used for scrolling into view, created with 500 as its argument.
        /// </summary>
        private readonly DelayOperationEngine operationEngine = new DelayOperationEngine(500);
        /// <summary>
        /// This is the list box's ItemsSource. It is cleared and refilled by UpdateItemsControl and
        /// never replaced, so the binding set in OnApplyTemplate stays valid.
        /// </summary>
        private readonly ObservableCollection<VisualUserLayout> itemsControl = new ObservableCollection<VisualUserLayout>();
        public UserLayoutSelectorControl()
        {
            // OnApplyTemplate can run before the control has a width, and then UpdateVisual
            // returns at the ActualWidth check. Loaded gives it a second chance.
            Loaded += UserLayoutSelectorControl_Loaded;
  
            operationEngine.Elapsed += OperationEngineOnElapsed;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The collection of UserLayout items the  control is displaying images for.
        /// </summary>
        [Description("The collection of UserLayout items the control is displaying images for.")]
        [Category("Common Properties")]
        public IEnumerable<UserLayout> Items
        {
            get { return (IEnumerable<UserLayout>)GetValue(ItemsProperty); }
            // These subscriptions are made only through this CLR setter. Values set by bindings,
            // styles or SetValue go straight to the dependency property and skip them.
            set
            {
                //If it exists, stop listening to property changes on the user layouts in the current collection
                if (Items != null)
                {
                    // The old collection's items are unsubscribed before the value is replaced,
                    // while Items still returns them.
                    foreach (var userLayout in Items.OfType<INotifyPropertyChanged>())
                        userLayout.PropertyChanged -= UserLayoutSelectorControl_ItemPropertyChanged;
                }

                //Set the new items property
                SetValue(ItemsProperty, value);

                //If the items collection can handle changes, subscribe to them
                var notifyingItems = value as INotifyCollectionChanged;
                // Any INotifyCollectionChanged source is followed here. Captions and lock info are
                // followed only when they are an ObservableCollection.
                if (notifyingItems != null)
                    notifyingItems.CollectionChanged += UserLayoutSelectorControl_ItemsCollectionChanged;

                //If the new items collection exists and can provide INotifyPropertyChanged events on UserLayout items, subscribe to them
                if (value != null)
                    foreach (var userLayout in value.OfType<INotifyPropertyChanged>())
                        userLayout.PropertyChanged += UserLayoutSelectorControl_ItemPropertyChanged;
            }
        }

        [Description("Collection of strings specifying the captions for the user layout objects displayed.")]
        [Category("Common Properties")]
        public IEnumerable<string> ItemCaptions
        {
            get
            {
                return (IEnumerable<string>)GetValue(ItemCaptionsProperty);
            }
            set
            {
                SetValue(ItemCaptionsProperty, value);
                //If the new items collection exists and can provide CollectionChanged events, subscribe to them
                var observableCaptions = value as ObservableCollection<string>;
                // Only an ObservableCollection<string> is observed. Other collection types are
                // read again only when some other change triggers a rebuild.
                if (observableCaptions != null)
                    observableCaptions.CollectionChanged += UserLayoutSelectorControl_ItemCaptionsCollectionChanged;
            }
        }

        [Description("Collection of boolean values specifying the lock state for each user layout object.")]
        [Category("Common Properties")]
        public IEnumerable<bool> LockInfo
        {
            get
            {
                return (IEnumerable<bool>)GetValue(LockInfoProperty);
            }
            set
            {
                SetValue(LockInfoProperty, value);
                //If the new items collection exists and can provide CollectionChanged events, subscribe to them
                var observableLockInfo = value as ObservableCollection<bool>;
                // Only an ObservableCollection<bool> is observed for changes.
                if (observableLockInfo != null)
                    observableLockInfo.CollectionChanged += UserLayoutSelectorControl_LockInfoCollectionChanged;
            }
        }

        /// <summary>
        /// Zero-based index of the selected item or -1 if no item is selected.
        /// </summary>

        [Description("Zero-based index of the selected item or -1 if no item is selected.")]
        [Category("Common Properties")]
        public int SelectedItemIndex
        {
            // Setting this alone does not scroll; ScrollIntoView must be called separately, or a
            // rebuild must occur.
            get { return (int)GetValue(SelectedItemIndexProperty); }
            set { SetValue(SelectedItemIndexProperty, value); }
        }

        /// <summary>
        /// The number of rows in the item grid
        /// </summary>
        [Category("Common Properties")]
        [Description("The number of rows in the item grid")]
        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        /// <summary>
        /// The number of columns in the item grid
        /// </summary>
        [Description("The number of columns in the item grid")]
        [Category("Common Properties")]
        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        /// <summary>
        /// How the size of each displayed item is determined and whether automatic scroll bars appear
        /// </summary>
        [Category("Common Properties")]
        [Description("How the size of each displayed item is determined and whether automatic scroll bars appear")]
        public ItemSizingMethod SizingMethod
        {
            get { return (ItemSizingMethod)GetValue(SizingMethodProperty); }
            set { SetValue(SizingMethodProperty, value); }
        }

        /// <summary>
        /// The shape used in the image for each user layout
        /// </summary>
        [Description("The shape used in the image for each user layout")]
        [Category("Common Properties")]
        public PositionType PositionType
        {
            get { return (PositionType)GetValue(PositionTypeProperty); }
            set { SetValue(PositionTypeProperty, value); }
        }

        /// <summary>
        /// How factor information is displayed
        /// </summary>
        [Description("How factor information is displayed")]
        [Category("Common Properties")]
        public FactorDisplay FactorDisplay
        {
            get { return (FactorDisplay)GetValue(FactorDisplayProperty); }
            set { SetValue(FactorDisplayProperty, value); }
        }

        /// <summary>
        /// The minimimum font size for preview layouts
        /// </summary>
        [Description("The minimimum font size for preview layouts")]
        [Category("Common Properties")]
        public float MinimumPreviewFontSize
        {
            get { return (float)GetValue(MinimumPreviewFontSizeProperty); }
            set { SetValue(MinimumPreviewFontSizeProperty, value); }
        }

        /// <summary>
        /// Which situations the preview image is displayed for a UserLayoutSelectorControl
        /// </summary>
        [Description("Which situations the preview image is displayed for a UserLayoutSelectorControl")]
        [Category("Common Properties")]
        public PreviewMode PreviewMode
        {
            get { return (PreviewMode)GetValue(PreviewModeProperty); }
            set { SetValue(PreviewModeProperty, value); }
        }

        /// <summary>
        /// The thickness of the border drawn around items
        /// </summary>
        [Description("The minimimum font size for preview layouts")]
        [Category("Common Properties")]
        public double ItemsBorder
        {
            get { return (double)GetValue(ItemsBorderProperty); }
            set { SetValue(ItemsBorderProperty, value); }
        }

        /// <summary>
        /// The thickness of the margin around the grid holding each user layout
        /// </summary>
        [Description("The minimimum font size for preview layouts")]
        [Category("Common Properties")]
        public double ItemsMargin
        {
            get { return (double)GetValue(ItemsMarginProperty); }
            set { SetValue(ItemsMarginProperty, value); }
        }

        /// <summary>
        /// Boolean value specifying whether to display position headers.
        /// </summary>
        [Description("Boolean value specifying whether to display position headers.")]
        [Category("Common Properties")]
        public bool UsePositionHeaders
        {
            get { return (bool)GetValue(UsePositionHeadersProperty); }
            set { SetValue(UsePositionHeadersProperty, value); }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Add a handler for the ItemLeftDoubleClicked routed event of this control.
        /// </summary>
        public event ItemLeftDoubleClickedEventHandler ItemLeftDoubleClicked
        {
            add { AddHandler(ItemLeftDoubleClickedEvent, value); }
            remove { RemoveHandler(ItemLeftDoubleClickedEvent, value); }
        }

        /// <summary>
        /// Add a handler for the SelectedItemChanged routed event of this control.
        /// </summary>
        public event SelectedItemChangedEventHandler SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        /// <summary>
        /// Override the default OnApplyTemplate method.
        /// </summary>
        public override void OnApplyTemplate()
        {
            //If an instance of mainListBox exists, unsubscribe to any events and remove the ItemsSource
            if (_mainListBox != null)
            {
                _mainListBox.MouseDoubleClick -= OnListBoxMouseDoubleClick;
                _mainListBox.SizeChanged -= SelectorCoreListBoxOnSizeChanged;
                // Handlers and the items source are detached from the previous template's list box
                // so it does not keep raising events into this control.
                _mainListBox.ItemsSource = null;
            }

            // The template must provide a ListBox named "MainListBox". Without it the control
            // shows nothing and double-clicks are not handled.
            _mainListBox = GetTemplateChild("MainListBox") as ListBox;

            //If the MainListBox instance exists, subscribe to events and assign the ItemsSource
            if (_mainListBox != null)
            {
                _mainListBox.MouseDoubleClick += OnListBoxMouseDoubleClick;
                _mainListBox.SizeChanged += SelectorCoreListBoxOnSizeChanged;
                // The items source is assigned before UpdateVisual, so the rebuilt items appear in
                // the new list box.
                _mainListBox.ItemsSource = itemsControl;
            }
           
            //Update the visual for the control
            UpdateVisual();

            //Call the base OnApplyTemplate() method
            base.OnApplyTemplate(); 
        }

        private void SelectorCoreListBoxOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The image size comes from "ImageGrid", not from the list box that raised the event.
            var imageSize = GetDrawingSize();

            /*
             * If the height and width are not zero, then 
             * draw the visual user layouts
             */
            if(imageSize.Width != 0 && imageSize.Height != 0)
            {
                // A change in height alone does not redraw. Only a width change, or an item that
                // has no image yet, triggers drawing every item at the new size.
                if (e.WidthChanged || itemsControl.Any(item => item.LayoutImage == null))
                {
                    itemsControl.ForEach(item => item.DrawVisualUserLayoutImages(imageSize));
                    // This forces a full garbage collection after each redraw of all items, and it
                    // runs on every qualifying resize.
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Gets the actual size of the image grid in the template, or an empty size if it is not found.
        /// </summary>
        private Size GetDrawingSize()
        {
            var imageGrid = FindInVisualTreeDepthFirst<Grid>(this, typeof(Grid), "ImageGrid");
            // When no grid is found, the result is 0 by 0, which callers treat as "do not draw".
            return new Size(imageGrid?.ActualWidth ?? 0, imageGrid?.ActualHeight ?? 0);
        }

        /// <summary>
        /// This method draws the user layout items supplied to the ItemsControlSource  
        /// </summary>
        public void UpdateVisual()
        {
            //Check if the required objects are null. If so, return.
            if (_mainListBox == null || Items == null || ActualWidth <= 0)
                return;

            //Get current selected index
            var selectedIndex = SelectedItemIndex;

            /*
             * Create a list of new items: Are the user layout settings changed?  If so, update the items
             * with new graphics (if required).
             */
            var newItems = Items.ToList().Select((userLayout, index) => new VisualUserLayoutSettings
                                                                    {
                                                                        UserLayout = userLayout,
                                                                        FactorDisplay = FactorDisplay,
                                                                        PositionType = PositionType,
                                                                        MinimumPreviewFontSize = MinimumPreviewFontSize,
                                                                        Caption = ItemCaptions?.ElementAtOrDefault(index) ?? "",
                                                                        IsLocked = LockInfo != null &&
                                                                                    LockInfo.Any() &&
                                                                                    LockInfo.ElementAtOrDefault(index),
                                                                        FontFamily = FontFamily.ToString(),
                                                                        PreviewMode = PreviewMode,
                                                                        UsePositionHeaders = UsePositionHeaders
                                                                    }).ToList();

            //If the settings haven't changed, then return
            if (newItems.SequenceEqual(itemsControl.Select(item => item.Settings)))
                return;

            //Assign new items and maintain any selected state
            UpdateItemsControl(newItems);
            // This writes back the index read before the rebuild, or -1 when the list has shrunk
            // below it. If the value is unchanged, no property-changed callback fires and no
            // SelectedItemChanged event is raised.
            SelectedItemIndex = selectedIndex < newItems.Count ? selectedIndex : -1;
            // The scroll is deferred through the delay engine and not performed here.
            if (SelectedItemIndex != -1)
                ScrollIntoView(SelectedItemIndex);
            // This forces a full collection after every rebuild of the item list.
            GC.Collect();
        }

        /// <summary>
        /// This rebuilds everything. All visual items are discarded and recreated, and every image
        /// is redrawn, even when only one setting differs.
        /// </summary>
        private void UpdateItemsControl(IEnumerable<VisualUserLayoutSettings> items)
        {
            // The size is read once, before the rebuild. A zero size here leaves the items to be
            // drawn by a later SizeChanged, which redraws any item whose LayoutImage is null.
            Size imageSize = GetDrawingSize();

            itemsControl.Clear();
            itemsControl.AddRange(items.Select(userLayoutSetting => new VisualUserLayout(renderFacade, userLayoutSetting)));
            itemsControl.ForEach(item => item.DrawVisualUserLayoutImages(imageSize));
         }

        /// <summary>
        /// Scroll the user layout item at the specified zero based index into visual focus within the listbox.
        /// </summary>
        /// <param name="itemIndex">Zero-based item index of target item.</param>
        public void ScrollIntoView(int itemIndex)
        {
            // Only the index is handed over here. The actual scrolling happens later in
            // OperationEngineOnElapsed on the dispatcher, so this call returns before the list box
            // moves.
            operationEngine.Restart(itemIndex);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Work that touches the list box is queued onto the control's dispatcher rather than done
        /// in this callback.
        /// </summary>
        private void OperationEngineOnElapsed(object obj)
        {
            if (_mainListBox == null) return;

            Dispatcher.BeginInvoke(new Action(
                                       () =>
                                       {
                                           var itemIndex = SelectedItemIndex;
                                           // A null payload falls back to the current
                                           // SelectedItemIndex, which is read when the queued
                                           // action runs, not when the engine was started.
                                           if (obj != null)
                                               itemIndex = (int)obj;

                                           // An index of -1 or one past the end throws inside the
                                           // dispatcher callback, not in the caller of
                                           // ScrollIntoView. For example, an index of 5 throws
                                           // when the list holds 5 items.
                                           if (itemIndex < 0 || itemIndex >= _mainListBox.Items.Count)
                                               throw new ArgumentOutOfRangeException("itemIndex",
                                                                                     "No listbox item with the input index exists.");

                                           // Scrolling uses the item object at that index, so it
                                           // relies on the list box items matching itemsControl
                                           // order.
                                           _mainListBox.ScrollIntoView(_mainListBox.Items[itemIndex]);
                                       }));
        }

        void UserLayoutSelectorControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateVisual();
        }


        /// <summary>
        /// Types are matched by exact runtime type, so subclasses of the target are not found. The
        /// target must be T or a type derived from T, or the cast below throws. The search returns
        /// the first match in depth-first order.
        /// </summary>
        static T FindInVisualTreeDepthFirst<T>(UIElement parent, Type target, string namedAs) where T : FrameworkElement
        {
            //If nothing's there, it can't be much
            if (parent == null)
                return null;

            /* Ok, we have been passed an object.  Is what it is of the type we're looking for? If so,
             * secondly check the object's name to determine whether it is what we're looking for.
             */
            if (parent.GetType() == target)
            {
                // The cast is valid only because the exact type check above passed.
                if (((T)parent).Name == namedAs)
                    return (T)parent;
            }

            /*
             * If we haven't found it yet then examine each descendant visual object found in relationship to
             * this current object.
             */
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(parent); i < count; i++)
            {
                // Determine if the child is the kind of visual object we're looking for and named
                var result = FindInVisualTreeDepthFirst<T>((UIElement)VisualTreeHelper.GetChild(parent, i), target, namedAs);

                /* 
                 * If we return a non-null value, then we have found the visual object for which we're searching and we
                 * return it back along the chain.  If we don't find it, we keep on looking instead of giving up and
                 * coming back with nothing.
                 */
                if (result != null)
                    return result;
            }

            /*
             * Nothing was found, return null
             */
            return null;
        }

        /// <summary>
        /// Called when any of this control's properties change.
        /// </summary>
        static void OnPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            var control = (UserLayoutSelectorControl)dependencyObject;
            // Each change is queued on the dispatcher instead of handled now. A burst of property
            // changes therefore queues one UpdateVisual per change. Only the first of them
            // rebuilds anything, because UpdateVisual returns early when the settings sequence
            // still matches.
            control.Dispatcher.BeginInvoke(new Action(() =>
                                                      {
                                                          // A selection change raises SelectedItemChanged and
                                                          // never redraws. Every other registered property,
                                                          // and the collection notifications routed here, goes
                                                          // through UpdateVisual.
                                                          if (eventArgs.Property == SelectedItemIndexProperty)
                                                              control.RaiseEvent(new SelectedIndexChangedEventArgs((int)eventArgs.NewValue, SelectedItemChangedEvent, dependencyObject));
                                                          else
                                                              control.UpdateVisual();
                                                      }));
        }

        /// <summary>
        /// Called when there has been an itemDoubleClicked in the inner listbox of the control
        /// </summary>
        void OnListBoxMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_mainListBox == null) return;

            Dispatcher.BeginInvoke(new Action(() =>
                 {
                     // A double-click with nothing selected, where the index is -1, raises
                     // nothing.
                     if (SelectedItemIndex < 0) return;

                     // This indexes itemsControl with SelectedItemIndex, so it assumes the
                     // selected index is within the current items.
                     var item = _mainListBox.ItemContainerGenerator.ContainerFromItem(itemsControl[SelectedItemIndex]) as ListBoxItem;

                     // The event is raised only while the pointer is over the selected item's
                     // container. A double-click on empty space or on the scroll bar is ignored,
                     // as is a double-click on an item not yet generated.
                     if (item == null || !item.IsMouseOver) return;                              

                     // The event carries the list box's own SelectedIndex, not SelectedItemIndex.
                     RaiseEvent(new SelectedIndexChangedEventArgs(_mainListBox.SelectedIndex, ItemLeftDoubleClickedEvent, this));
                 }));
        }

        /// <summary>
        /// Called by the Items collection to notify of changes in membership 
        /// </summary>
        void UserLayoutSelectorControl_ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (var item in e.NewItems)
                {
                    var userLayout = item as INotifyPropertyChanged;
                    // Items that do not raise PropertyChanged are kept, but edits to them are not
                    // noticed until something else triggers a rebuild.
                    if (userLayout == null) continue;

                    userLayout.PropertyChanged += UserLayoutSelectorControl_ItemPropertyChanged;
                }

            if (e.OldItems != null)
                foreach (var item in e.OldItems)
                {
                    var userLayout = item as INotifyPropertyChanged;
                    if (userLayout == null) continue;

                    userLayout.PropertyChanged -= UserLayoutSelectorControl_ItemPropertyChanged;
                }

            // This builds property-changed args with identical old and new values, so a membership
            // change takes the same deferred path as a real Items property change.
            OnPropertyChanged(this, new DependencyPropertyChangedEventArgs(ItemsProperty, Items, Items));
        }


        /// <summary>
        /// Called when the caption collection has been modifed
        /// </summary>
        void UserLayoutSelectorControl_ItemCaptionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(this, new DependencyPropertyChangedEventArgs(ItemCaptionsProperty, ItemCaptions, ItemCaptions));
        }

        /// <summary>
        /// Called when the LockInfo collection has been modifed
        /// </summary>
        void UserLayoutSelectorControl_LockInfoCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(this, new DependencyPropertyChangedEventArgs(LockInfoProperty, LockInfo, LockInfo));
        }

        /// <summary>
        /// Called when a property of a UserLayout item in the collection changes
        /// </summary>
        void UserLayoutSelectorControl_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on any layout triggers the full settings comparison. If the
            // change alters a setting, every preview is rebuilt, not only the one that changed.
            OnPropertyChanged(this, new DependencyPropertyChangedEventArgs(ItemsProperty, Items, Items));
        }
        #endregion

        #region Delegates
        /// <summary>
        /// The handler receives the index of the double-clicked item in the event args.
        /// </summary>
        public delegate void ItemLeftDoubleClickedEventHandler(object sender, SelectedIndexChangedEventArgs e);

        /// <summary>
        /// The handler receives the new SelectedItemIndex value in the event args.
        /// </summary>
        public delegate void SelectedItemChangedEventHandler(object sender, SelectedIndexChangedEventArgs e);
        #endregion
    }

}
