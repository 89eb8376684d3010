/*
 * Resizes thumbnails from the slider named "ThumbnailSize" in the enclosing FolderView. A subclass
 * supplies the size table and Resize. StartAttach subscribes to slider changes, seeded with the
 * current value, turns each value into a zero-based index and calls Resize for each new in-range
 * index. A Loaded event disposes and restarts the attachment so the size is applied again.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.Extensions;
using LannoDor.Extensions;
using LannoDor.Views.Browse;

namespace LannoDor.Behaviors
{
    public abstract class ThumbnailSizeBehavior<T> : AutoDisposeBehavior<T> where T : FrameworkElement
    {
        protected abstract double[] _thumbnailSizes { get; }

        protected abstract void Resize(T associatedObject, int sizeIndex);

        public override IDisposable StartAttach()
        {
            var associatedObject = AssociatedObject;
            // StartAttach needs a FolderView ancestor holding that slider; if the ancestor is
            // missing, the chained call throws a NullReferenceException.
            var sliderView = associatedObject.FindParentControl<FolderView>()!.FindChildControl<Slider>("ThumbnailSize")!;

            var disposables = new System.Reactive.Disposables.CompositeDisposable();

            // normal resize
            Observable.FromEventPattern<RoutedPropertyChangedEventHandler<double>, RoutedPropertyChangedEventArgs<double>>(
                    h => sliderView.ValueChanged += h,
                    h => sliderView.ValueChanged -= h,
                    DispatcherScheduler.Current)
                .Select(args => args.EventArgs.NewValue)
                .StartWith(sliderView.Value)
                .Select(sizeIndex => (int)(sizeIndex - 1))
                .DistinctUntilChanged()
                .Where(sizeIndex => sizeIndex < _thumbnailSizes.Length && sizeIndex >= 0)
                // resize
                .Do(sizeIndex => Resize(associatedObject, sizeIndex))
                .LogException()
                .Select(_ => Unit.Default)
                .Subscribe()
                .DisposeWith(disposables);

            // re-apply the thumbnail size when the control is reloaded
            Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                    h => associatedObject.Loaded += h,
                    h => associatedObject.Loaded -= h,
                    DispatcherScheduler.Current)
                .Do(_ => DisposeCurrentRestartAttach())
                .LogException()
                .Subscribe()
                .DisposeWith(disposables);

            return disposables;
        }
    }
}
