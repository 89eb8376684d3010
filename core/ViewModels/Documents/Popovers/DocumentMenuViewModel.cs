/*
 * Adds a preview entry to the shared document item menu. The command closes the menu and opens the
 * preview modal, passing the menu's Document as its parameter.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Browse;
using LannoDor.Core.ViewModels.Documents.Modals;

namespace LannoDor.Core.ViewModels.Documents.Popovers
{
    /// <summary>
    /// The menu of a drawing in the browser.
    /// </summary>
    public class DocumentMenuViewModel : DocumentItemMenuViewModel
    {
        public DocumentMenuViewModel(DocumentService documentService, IMvxNavigationService navigationService)
            : base(documentService, navigationService)
        {
            PreviewCommand = new MvxAsyncCommand(() => CloseAndNavigate<DocumentPreviewViewModel, Document>(Document));
        }

        public MvxAsyncCommand PreviewCommand { get; }
    }
}
