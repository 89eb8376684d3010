/*
 * Shows a red, semi-transparent offline banner in the bottom-left corner of the main window while
 * the connectivity service reports no connection. Init builds the instance, which subscribes to
 * connection changes and calls Update once right away. Update runs on the UI thread through the
 * MvvmCross dispatcher. It creates the banner on first use, or re-adds it to the main window grid
 * when it has lost its parent. It then hides or shows the banner and styles its text.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Localization;
using MvvmCross.Views;
using LannoDor.Core.Services;
using LannoDor.Core.Style;
using LannoDor.Extensions;
using Color = LannoDor.Core.Style.Theme.Colors;

namespace LannoDor.PlatformIntegrations;

public class ConnectivityWidget
{
    /// <summary>
    /// The one banner reused by every update; it is null until the first Update runs on the UI
    /// thread.
    /// </summary>
    private Border _connectivityWidget;

    private readonly IConnectivityService _connectivityService =
        Mvx.IoCProvider.Resolve<IConnectivityService>();

    private ConnectivityWidget()
    {
        _connectivityService
            .ObserveIsConnected()
            .Do(_ => Update())
            .Subscribe();

        Update();
    }

    public static ConnectivityWidget Init() => new ConnectivityWidget();

    /// <summary>
    /// The main window content must be a Grid, or the cast throws. With the flag set, this only
    /// re-adds the existing banner to that grid. Otherwise it builds a new banner that ignores hit
    /// testing, so clicks reach the controls beneath it. The banner gets z-index 9999 so it draws
    /// above siblings with lower indexes.
    /// </summary>
    private Border CreateConnectivityWidget(bool reconnectToMainWindowContent = false)
    {
        var mainWindow = (Grid)Application.Current.MainWindow!.Content;

        if (reconnectToMainWindowContent)
        {
            mainWindow.Children.Add(_connectivityWidget);
            return _connectivityWidget!;
        }

        var textBlock = new TextBlock
        {
            Padding = new Thickness(6),
            FontSize = 14,
        };

        _connectivityWidget = new Border
        {
            Margin = new Thickness(8),
            IsHitTestVisible = false,
            CornerRadius = new CornerRadius(4),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Bottom,
            Child = textBlock
        };
        Panel.SetZIndex(_connectivityWidget, 9999);
        mainWindow.Children.Add(_connectivityWidget);

        return _connectivityWidget;
    }

    public void Update()
    {
        // ReSharper disable once HeapView.DelegateAllocation
        Mvx.IoCProvider.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(() =>
            {
                _connectivityWidget = _connectivityWidget is not null && _connectivityWidget.Parent is null
                    // A widget without a parent is attached to the main window content again
                    ? CreateConnectivityWidget(true)
                    // Create a new instance when the app isn't initialized before
                    : _connectivityWidget ?? CreateConnectivityWidget();

                // Hidden, unlike Collapsed, keeps the banner in layout while connected. The
                // styling below runs only when the banner is shown.
                _connectivityWidget.Visibility = _connectivityService.IsConnected
                    ? Visibility.Hidden
                    : Visibility.Visible;

                if (_connectivityWidget.Visibility == Visibility.Hidden) return;

                var colorBrush = Color.Red.ToBrush() as SolidColorBrush;
                colorBrush!.Opacity = .6;

                _connectivityWidget.Background = colorBrush;
                var textBlock = _connectivityWidget.Child as TextBlock;
                textBlock.Text = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>()
                    .GetText("connectivity_offline");
                textBlock.Foreground = Brushes.White;
                textBlock.Effect = new System.Windows.Media.Effects.DropShadowEffect
                {
                    Color = colorBrush.Color,
                    Direction = 320,
                    ShadowDepth = 1,
                    BlurRadius = 1,
                    Opacity = .6
                };
            },
            true);
    }
}
