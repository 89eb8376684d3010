using System.Threading.Tasks;
using System.Windows;
using LannoDor.Core.PlatformIntegrations;

namespace LannoDor.PlatformIntegrations;

public class AsyncAlert : IAsyncAlert
{
    /// <summary>
    /// A Windows message box over the main window. Windows names its OK and Cancel buttons, so the
    /// button texts given are not shown.
    /// </summary>
    public Task<bool> ShowSystem(string title, string message, string okButton, string cancelButton) =>
        Application.Current.Dispatcher.InvokeAsync(() =>
            MessageBox.Show(Application.Current.MainWindow, message, title, MessageBoxButton.OKCancel) == MessageBoxResult.OK).Task;
}
