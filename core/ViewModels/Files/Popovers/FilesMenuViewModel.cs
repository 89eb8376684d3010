/*
 * Adds an open entry to the shared document item menu. The document service opens the menu's
 * document as a file, and then the menu closes. If that throws an HttpRequestException, the error
 * is logged, the unavailable-file message is shown and the menu stays open.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Core.ViewModels.Files.Popovers
{
    /// <summary>
    /// The menu of a file in the browser; the file opens with the system's program.
    /// </summary>
    public class FilesMenuViewModel : DocumentItemMenuViewModel
    {
        private string _errorMessage;

        public FilesMenuViewModel(DocumentService documentService, IMvxNavigationService navigationService)
            : base(documentService, navigationService)
        {
            OpenCommand = new MvxAsyncCommand(async () =>
            {
                try
                {
                    await DocumentService.OpenFile(Document);
                }
                catch (HttpRequestException e)
                {
                    e.LogException("The file could not be opened");
                    ErrorMessage = Strings.browse_error_file_unavailable;
                    return;
                }

                // Reached only when opening the file did not throw.
                await CloseCommand.ExecuteAsync();
            });
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand OpenCommand { get; }
    }
}
