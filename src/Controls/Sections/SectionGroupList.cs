/*
 * ItemsControl of collapsible groups that can expand or collapse every generated group and scroll
 * a chosen group into view. It watches its DataContext for change notifications. When the property
 * named by ExpandAllPropertyName (default "ShouldExpandAll") changes to a bool value, that value
 * is applied to all groups. Each group is reached through its item's generated container and the
 * Expander that FindChildControl returns inside it.
 */
namespace LannoDor.Controls.Sections
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using LannoDor.Extensions;

    public class SectionGroupList : ItemsControl
    {
        public static readonly DependencyProperty ExpandAllPropertyNameProperty = DependencyProperty.Register(
            nameof(ExpandAllPropertyName), typeof(string), typeof(SectionGroupList), new PropertyMetadata("ShouldExpandAll"));

        /// <summary>
        /// The view model currently subscribed to, kept so that its handler can be removed when
        /// DataContext changes.
        /// </summary>
        private INotifyPropertyChanged? _observedViewModel;

        public SectionGroupList()
        {
            DataContextChanged += OnDataContextChanged;
        }

        public string ExpandAllPropertyName
        {
            get => (string)GetValue(ExpandAllPropertyNameProperty);
            set => SetValue(ExpandAllPropertyNameProperty, value);
        }

        public void SetAllExpanded(bool isExpanded)
        {
            // Only items whose containers are already generated are affected; the others keep
            // their own state.
            foreach (var expander in GroupExpanders())
            {
                expander.IsExpanded = isExpanded;
            }
        }

        public bool ScrollToGroup(System.Predicate<object?> match)
        {
            // Holds the index of the first matching item; -1 means no item matched.
            var itemIndex = -1;
            for (int i = 0; i < Items.Count; i++)
            {
                if (match(Items[i]))
                {
                    itemIndex = i;
                    break;
                }
            }

            if (itemIndex < 0 || ItemContainerGenerator.ContainerFromIndex(itemIndex) is not FrameworkElement container)
            {
                return false;
            }

            var expander = container.FindChildControl<Expander>("");
            if (expander is not null)
            {
                expander.IsExpanded = true;
            }

            var scrollViewer = this.FindParentControl<ScrollViewer>(null);
            // Queued at Loaded priority so that the expanded group has gone through layout before
            // scrolling. The target rectangle is one viewport tall from the group's top (600
            // pixels for a 600-pixel viewport), falling back to the group's own height when there
            // is no ScrollViewer.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new System.Action(() =>
            {
                container.BringIntoView(new Rect(0, 0, container.ActualWidth, scrollViewer?.ViewportHeight ?? container.ActualHeight));
            }));

            return true;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_observedViewModel is not null)
            {
                // Unsubscribing stops the old view model from driving this list once the context
                // has moved on.
                _observedViewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            _observedViewModel = e.NewValue as INotifyPropertyChanged;

            if (_observedViewModel is not null)
            {
                _observedViewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(ExpandAllPropertyName) || e.PropertyName != ExpandAllPropertyName)
            {
                return;
            }

            // The value is read from the sender by reflection. A missing property or a non-bool
            // value does nothing.
            var value = sender?.GetType().GetProperty(ExpandAllPropertyName)?.GetValue(sender);
            if (value is bool isExpanded)
            {
                // The change is queued on the dispatcher rather than applied inside the
                // notification.
                Dispatcher.BeginInvoke(new System.Action(() => SetAllExpanded(isExpanded)));
            }
        }

        private IEnumerable<Expander> GroupExpanders()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                // ContainerFromIndex returns null for items that have no generated container, so
                // those items are skipped.
                if (ItemContainerGenerator.ContainerFromIndex(i) is FrameworkElement container &&
                    container.FindChildControl<Expander>("") is Expander expander)
                {
                    yield return expander;
                }
            }
        }
    }
}
