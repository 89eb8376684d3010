/*
 * Scrolls the ScrollViewer that FindChildControl finds inside a ListView to the bottom when the
 * list loads, and right away if it is already loaded when the behavior starts.
 */
using LannoDor.Extensions;
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

namespace LannoDor.Behaviors
{
    public class ScrollToBottomOnLoadBehavior : AutoDisposeBehavior<ListView>
    {
        public override IDisposable StartAttach()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;

            // A list that is already loaded has already raised Loaded, so this covers a behavior
            // that attaches after loading.
            if(AssociatedObject.IsLoaded)
            {
                ScrollToBottom();
            }

            return Disposable.Create(() =>
            {
                AssociatedObject.Loaded -= AssociatedObject_Loaded;
            });
        }

        private void ScrollToBottom()
        {
            // The null-conditional call does nothing when no ScrollViewer is found.
            AssociatedObject.FindChildControl<ScrollViewer>("")?.ScrollToBottom();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollToBottom();
        }
    }
}
