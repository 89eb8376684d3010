/*
 * Shows a collection as tiles and keeps the IsReadOnly flag of every photo and document view model
 * in that collection equal to the panel's own IsReadOnly. The flag is pushed down again whenever
 * ItemsSource is replaced, IsReadOnly changes, the observed collection raises CollectionChanged,
 * or the panel loads. The CollectionChanged subscription lives in _observedItems: it moves when
 * the source is swapped, is dropped on Unloaded and is restored on Loaded.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LannoDor.Core.Interfaces;

namespace LannoDor.Controls.Sections
{
    public partial class ItemTilesPanel : UserControl
    {
        /// <summary>
        /// The current ItemsSource if it raises change notifications, otherwise null; kept so that
        /// the handler can be detached from exactly the collection it was attached to.
        /// </summary>
        private INotifyCollectionChanged? _observedItems;

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemTilesPanel),
                new PropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty TileTemplateProperty =
            DependencyProperty.Register(nameof(TileTemplate), typeof(DataTemplate), typeof(ItemTilesPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty OpenItemCommandProperty =
            DependencyProperty.Register(nameof(OpenItemCommand), typeof(ICommand), typeof(ItemTilesPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(ItemTilesPanel), new PropertyMetadata(false, OnIsReadOnlyChanged));

        /// <summary>
        /// Defaults to true, so adding is allowed unless a binding turns it off.
        /// </summary>
        public static readonly DependencyProperty CanAddProperty =
            DependencyProperty.Register(nameof(CanAdd), typeof(bool), typeof(ItemTilesPanel), new PropertyMetadata(true));

        public static readonly DependencyProperty AddTextProperty =
            DependencyProperty.Register(nameof(AddText), typeof(string), typeof(ItemTilesPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty AddIconProperty =
            DependencyProperty.Register(nameof(AddIcon), typeof(DataTemplate), typeof(ItemTilesPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty AddCommandProperty =
            DependencyProperty.Register(nameof(AddCommand), typeof(ICommand), typeof(ItemTilesPanel), new PropertyMetadata(null));

        public ItemTilesPanel()
        {
            InitializeComponent();
            Loaded += OnPanelLoaded;
            Unloaded += OnPanelUnloaded;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate TileTemplate
        {
            get => (DataTemplate)GetValue(TileTemplateProperty);
            set => SetValue(TileTemplateProperty, value);
        }

        public ICommand OpenItemCommand
        {
            get => (ICommand)GetValue(OpenItemCommandProperty);
            set => SetValue(OpenItemCommandProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public bool CanAdd
        {
            get => (bool)GetValue(CanAddProperty);
            set => SetValue(CanAddProperty, value);
        }

        public string? AddText
        {
            get => (string?)GetValue(AddTextProperty);
            set => SetValue(AddTextProperty, value);
        }

        public DataTemplate? AddIcon
        {
            get => (DataTemplate?)GetValue(AddIconProperty);
            set => SetValue(AddIconProperty, value);
        }

        public ICommand? AddCommand
        {
            get => (ICommand?)GetValue(AddCommandProperty);
            set => SetValue(AddCommandProperty, value);
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (ItemTilesPanel)d;
            // Detaches from the previous collection first, so a replaced source no longer drives
            // this panel.
            if (panel._observedItems != null)
            {
                panel._observedItems.CollectionChanged -= panel.OnItemsChanged;
            }

            // A source without INotifyCollectionChanged leaves this null, so later additions to it
            // do not get the flag until another trigger runs.
            panel._observedItems = e.NewValue as INotifyCollectionChanged;
            if (panel._observedItems != null)
            {
                panel._observedItems.CollectionChanged += panel.OnItemsChanged;
            }

            // Pushes the flag to items already in the new source at once, since adding them raised
            // no change event that the panel saw.
            panel.ApplyReadOnlyToItems();
        }

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ItemTilesPanel)d).ApplyReadOnlyToItems();
        }

        private void OnPanelLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps a single subscription, even when the handler is still
            // attached from OnItemsSourceChanged or from an earlier load.
            if (_observedItems != null)
            {
                _observedItems.CollectionChanged -= OnItemsChanged;
                _observedItems.CollectionChanged += OnItemsChanged;
            }

            // Re-applies on load in case the items or the flag changed while the panel was
            // unloaded and not listening.
            ApplyReadOnlyToItems();
        }

        private void OnPanelUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaching lets the panel stop reacting to the collection while it is off screen;
            // OnPanelLoaded attaches it again.
            if (_observedItems != null)
            {
                _observedItems.CollectionChanged -= OnItemsChanged;
            }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ApplyReadOnlyToItems();
        }

        private void ApplyReadOnlyToItems()
        {
            // Takes a snapshot list so that both type filters below walk the same items. A null
            // ItemsSource gives null here, both loops then run over empty sequences, and nothing
            // is changed.
            var items = ItemsSource?.Cast<object>().ToList();
            var photos = items?.OfType<IPhotoViewModel>() ?? Enumerable.Empty<IPhotoViewModel>();
            foreach (var photo in photos)
            {
                photo.IsReadOnly = IsReadOnly;
            }

            // An item that implements both interfaces is visited twice and gets the same value
            // both times.
            var documents = items?.OfType<IDocumentViewModel>() ?? Enumerable.Empty<IDocumentViewModel>();
            foreach (var document in documents)
            {
                document.IsReadOnly = IsReadOnly;
            }
        }
    }
}
