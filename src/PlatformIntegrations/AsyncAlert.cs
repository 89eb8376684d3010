using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using LannoDor.Controls;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Extensions;

namespace LannoDor.PlatformIntegrations;

/// <summary>
/// Shows the alert overlays over the main window and hands the user's answer back.
/// </summary>
public class AsyncAlert : IAsyncAlert
{
    public Task<bool> ShowSystem(string title, string message, string okButton, string cancelButton) =>
        Show(() => new AlertDialog
        {
            Title = title, Message = message, PositiveButtonText = okButton, NegativeButtonText = cancelButton, Dismissible = true
        }, dialog => dialog.GetResult());

    public Task<bool> ShowDestructive(string title, string message, string warning, string okButton, string cancelButton) =>
        Show(() => new DestructiveOverlay
        {
            Title = title, Message = message, WarningMessage = warning, PositiveButtonText = okButton, NegativeButtonText = cancelButton
        }, overlay => overlay.GetResult());

    public async Task<PromptResult> ShowPrompt(string title, string message, string okButton, string cancelButton,
        string placeholder = null, bool isPassword = false)
    {
        var result = await Show(() => new PromptOverlay
        {
            Title = title, Message = message, PositiveButtonText = okButton, NegativeButtonText = cancelButton,
            Placeholder = placeholder, IsPassword = isPassword
        }, prompt => prompt.GetResult());
        return result.Result == MessageBoxResult.Yes ? result.ToPromptResult() : null;
    }

    /// <summary>
    /// Adds the overlay on top of the main window's content until the answer is known. The
    /// answer is asked for before the overlay can be clicked, so none is missed.
    /// </summary>
    private static Task<TResult> Show<TOverlay, TResult>(Func<TOverlay> create, Func<TOverlay, Task<TResult>> getResult)
        where TOverlay : Overlay =>
        Application.Current.Dispatcher.InvokeAsync(async () =>
        {
            var container = (Grid)Application.Current.MainWindow.Content;
            var overlay = create();
            var result = getResult(overlay);
            Panel.SetZIndex(overlay, int.MaxValue);
            container.Children.Add(overlay);
            try
            {
                return await result;
            }
            finally
            {
                container.Children.Remove(overlay);
            }
        }).Task.Unwrap();
}
