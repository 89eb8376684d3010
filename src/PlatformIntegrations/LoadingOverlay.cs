/*
 * Shows a thin indeterminate progress bar and/or a dimmed, centered loading view over the main
 * window container. Show queues the UI work on the main thread without awaiting it and returns a
 * CompositeDisposable at once; disposing it undoes what that call added. Two flags block
 * duplicates: a Show made while a bar or overlay is already active adds none, and its disposable
 * removes none. UpdateText pushes status text through a subject to overlays opened with
 * showStatus.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MvvmCross.Base;
using LannoDor.Controls;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Extensions;
using Colors = System.Windows.Media.Colors;

namespace LannoDor.PlatformIntegrations;

public class LoadingOverlay : ILoadingOverlay
{
    private const double ProgressBarHeight = 4;

    /// <summary>
    /// These flags are shared across calls. They are set on the main thread and cleared inside the
    /// disposal callbacks, on whichever thread disposes.
    /// </summary>
    private bool _hasBusyIndicator;
    private bool _hasOverlay;
    private readonly IMvxMainThreadAsyncDispatcher _dispatcher;
    /// <summary>
    /// A plain Subject does not replay, so text sent while no status overlay is subscribed is
    /// dropped.
    /// </summary>
    private Subject<string> _textUpdateSubscription = new();

    public LoadingOverlay(IMvxMainThreadAsyncDispatcher dispatcher)
    {
        _dispatcher = dispatcher;
    }

    public IDisposable Show(bool showStatusBar = true, bool showOverlay = false, string text = "",
        bool showStatus = false)
    {
        var disposable = new CompositeDisposable();

        _dispatcher
            .ExecuteOnMainThreadAsync(() =>
            {
                ShowInternal(showStatusBar, showOverlay, text, showStatus, disposable);
            })
            .FireAndForget();


        return disposable;
    }

    private void ShowInternal(bool showStatusBar, bool showOverlay, string text, bool showStatus,
        CompositeDisposable disposable)
    {
        var mainWindow = Application.Current.MainWindow;
        // The main window must be LannoDor.MainWindow, or this cast throws.
        var container = ((LannoDor.MainWindow)mainWindow).Container;

        if (showStatusBar && !_hasBusyIndicator)
        {
            var busyIndicator = new ProgressBar
            {
                Height = ProgressBarHeight,
                Background = new SolidColorBrush(Colors.Transparent),
                BorderThickness = new Thickness(0),
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            // int.MaxValue keeps the bar above every other child of the container, the dimmed
            // overlay included.
            Panel.SetZIndex(busyIndicator, int.MaxValue);

            _hasBusyIndicator = true;

            // Remove all other progress bars
            foreach (var progressBar in container.Children.OfType<ProgressBar>().ToArray())
            {
                // Disposal only collapses a bar and does not remove it, so collapsed bars from
                // earlier calls are cleared here. The ToArray snapshot lets removal happen during
                // the loop, and removal errors are swallowed.
                try
                {
                    container.Children.Remove(progressBar);
                }
                catch
                {
                    // ignored
                }
            }

            container.Children.Add(busyIndicator);

            busyIndicator.IsIndeterminate = true;
            // Disposal clears the flag at once, possibly before the queued hide runs. A following
            // Show may therefore add a new bar, which then removes this one.
            Disposable
                .Create(() =>
                {
                    _dispatcher
                        .ExecuteOnMainThreadAsync(() =>
                        {
                            busyIndicator.IsIndeterminate = false;
                            busyIndicator.Visibility = Visibility.Collapsed;
                        });
                    _hasBusyIndicator = false;
                })
                .DisposeWith(disposable);
        }

        if (showOverlay && !_hasOverlay)
        {
            var loadingOverlayView = new HostedView<LoadingOverlayView>
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The status subscription joins the same disposable, so status updates stop when the
            // overlay is dismissed.
            loadingOverlayView.ExecuteOnDispatcher(view =>
            {
                view.Text = text;
                if (showStatus)
                {
                    view.ShowStatus = Visibility.Visible;
                    _textUpdateSubscription
                        .ObserveOnDispatcher()
                        .Subscribe((newText) =>
                        {
                            view.Status = newText;
                        })
                        .DisposeWith(disposable);
                }
                else
                {
                    view.ShowStatus = Visibility.Collapsed;
                }
            });

            loadingOverlayView.Initialize();

            // The stretched Border dims the whole container at 50% black. Because it has a
            // background, it also takes the clicks meant for content beneath.
            var loadingOverlayBackground = new Border
            {
                Child = loadingOverlayView,
                Background = new SolidColorBrush { Color = Colors.Black, Opacity = 0.5 },
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            _hasOverlay = true;
            container.Children.Add(loadingOverlayBackground);
            // Removal and view cleanup run on the main thread. The flag is cleared immediately, so
            // another overlay can be requested before this one is gone.
            Disposable
                .Create(() =>
                {
                    _dispatcher
                        .ExecuteOnMainThreadAsync(() =>
                        {
                            container.Children.Remove(loadingOverlayBackground);

                            loadingOverlayView?.Cleanup();
                            loadingOverlayView = null;
                            loadingOverlayBackground = null;
                        });
                    _hasOverlay = false;
                })
                .DisposeWith(disposable);
        }
    }

    /// <summary>
    /// Only overlays shown with showStatus true, and not yet disposed, receive this text.
    /// </summary>
    public void UpdateText(string text)
    {
        _textUpdateSubscription.OnNext(text);
    }
}
