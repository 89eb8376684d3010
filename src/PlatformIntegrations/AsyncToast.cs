using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Extensions;
using LannoDor.Views.Viewer;

namespace LannoDor.PlatformIntegrations;

public class AsyncToast : IAsyncToast
{
    /// <summary>
    /// Shows the message at the bottom of the main window for duration seconds; the task ends
    /// when it is gone. ToastView has no icon, so the icon is not shown.
    /// </summary>
    public Task Show(string message, string icon, double duration = 3) =>
        Application.Current.Dispatcher.InvokeAsync(async () =>
        {
            var container = (Grid)Application.Current.MainWindow.Content;
            var toast = new ToastView
            {
                Background = Brushes.DimGray,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(24),
                IsHitTestVisible = false
            };
            toast.FindChildControl<TextBlock>().Text = message;
            Panel.SetZIndex(toast, int.MaxValue);
            container.Children.Add(toast);
            await Task.Delay(TimeSpan.FromSeconds(duration));
            container.Children.Remove(toast);
        }).Task.Unwrap();
}
