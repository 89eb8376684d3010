/*
 * A modal that names a document the account may not open. Prepare supplies the document, and the
 * close command dismisses the modal.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Documents.Modals
{
    /// <summary>
    /// Tells that the account may not open the document.
    /// </summary>
    public class RestrictedAccessViewModel : BaseViewModel, IMvxViewModel<Document>
    {
        public RestrictedAccessViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public Document Document { get; private set; }

        /// <summary>
        /// With no document prepared, the name argument is null, and string.Format writes it as
        /// empty.
        /// </summary>
        public string Message => string.Format(Strings.restricted_access_message, Document?.Name);

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Document document) => Document = document;
    }
}
