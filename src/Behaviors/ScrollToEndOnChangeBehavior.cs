/*
 * Keeps a ScrollViewer scrolled to its end when a bound collection changes, when the collection is
 * replaced, when a trigger value changes, or when the behavior attaches. Collections that
 * implement INotifyCollectionChanged are subscribed in OnItemsSourceChanged and kept in
 * _trackedCollection so OnDetaching can unsubscribe. Every path leads to ScrollToEnd, which defers
 * the actual scroll through the dispatcher.
 */
using Microsoft.Xaml.Behaviors;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Behaviors
{
    public class ScrollToEndOnChangeBehavior : Behavior<ScrollViewer>
    {
        public static readonly DependencyProperty ItemsSourceProperty =
                DependencyProperty.Register(
                        nameof(ItemsSource),
                        typeof(object),
                        typeof(ScrollToEndOnChangeBehavior),
                        new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// The value is never read; any change, such as a bound counter going from 3 to 4, only
        /// requests a scroll, and setting an equal value raises no change and so no scroll.
        /// </summary>
        public static readonly DependencyProperty ScrollTriggerProperty =
                DependencyProperty.Register(
                        nameof(ScrollTrigger),
                        typeof(object),
                        typeof(ScrollToEndOnChangeBehavior),
                        new PropertyMetadata(null, OnScrollTriggerChanged));

        private INotifyCollectionChanged _trackedCollection;

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object ScrollTrigger
        {
            get => GetValue(ScrollTriggerProperty);
            set => SetValue(ScrollTriggerProperty, value);
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (ScrollToEndOnChangeBehavior)d;

            // Unsubscribing the old collection first stops a replaced collection from still
            // causing scrolls.
            if(e.OldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= behavior.OnCollectionChanged;
            }

            if(e.NewValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += behavior.OnCollectionChanged;
                behavior._trackedCollection = newCollection;
            }

            // Before attaching, AssociatedObject is null and this does nothing; OnAttached scrolls
            // later instead.
            behavior.ScrollToEnd();
        }

        private static void OnScrollTriggerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollToEndOnChangeBehavior)d).ScrollToEnd();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ScrollToEnd();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            ScrollToEnd();
        }

        protected override void OnDetaching()
        {
            if(_trackedCollection != null)
            {
                _trackedCollection.CollectionChanged -= OnCollectionChanged;
                _trackedCollection = null;
            }

            base.OnDetaching();
        }

        private void ScrollToEnd()
        {
            if(AssociatedObject != null)
            {
                // Queuing at Loaded priority lets already pending layout for new items run first,
                // so ScrollToEnd sees the updated extent; the inner null check covers a detach
                // that happens before the queued call runs.
                AssociatedObject.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Loaded,
                    new System.Action(() => AssociatedObject?.ScrollToEnd()));
            }
        }
    }
}
