using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Extensions;
using LannoDor.Core.Messages.Documents;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.ViewModels.Documents.Modals
{
    /// <summary>
    /// One level of the link-documents modal: the folders and documents of a project folder, as
    /// synced into the local store. Picking a document closes every level with its id; a
    /// sub-folder opens the next level over it, in the link editor's popover context; closing the
    /// modal publishes CloseLinkDocumentsModalMessage.
    /// </summary>
    public abstract class LinkDocumentsViewModel<TParameter> : BaseViewModel, IMvxViewModel<TParameter, string>
    {
        protected LinkDocumentsViewModel(IMvxNavigationService navigationService, IMvxMessenger messenger, EntityRepository repository)
        {
            Repository = repository;
            NavigationService = navigationService;
            OpenFolderCommand = new MvxAsyncCommand<Folder>(async folder =>
            {
                var documentId = await NavigationService.ShowInPopoverContext<LinkDocumentsChildViewModel, Folder, string>(folder, LinkPopovers.HyperlinkContext);
                if (documentId != null)
                    await Close(documentId);
            });
            SelectDocumentCommand = new MvxAsyncCommand<Document>(document => Close(document.Id.ToString()));
            BackCommand = new MvxAsyncCommand(() => Close(null));
            CloseCommand = new MvxCommand(() => messenger.Publish(new CloseLinkDocumentsModalMessage(this)));
        }

        protected IMvxNavigationService NavigationService { get; }

        protected EntityRepository Repository { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public string Title { get; private set; }

        public IReadOnlyList<Folder> Folders { get; private set; } = [];

        public IReadOnlyList<Document> Documents { get; private set; } = [];

        public MvxAsyncCommand<Folder> OpenFolderCommand { get; }

        public MvxAsyncCommand<Document> SelectDocumentCommand { get; }

        public MvxAsyncCommand BackCommand { get; }

        public MvxCommand CloseCommand { get; }

        public abstract void Prepare(TParameter parameter);

        /// <summary>
        /// Ends this level with the chosen document's id, or null.
        /// </summary>
        public Task Close(string result) => NavigationService.Close(this, result);

        protected void Load(string title, Guid projectId, Guid? folderId)
        {
            Title = title;
            Folders = Repository.GetAll<Folder>().Where(f => f.ProjectId == projectId && f.ParentId == folderId).OrderBy(f => f.Name).ToList();
            Documents = Repository.GetAll<Document>().Where(d => d.ProjectId == projectId && d.FolderId == folderId).OrderBy(d => d.Name).ToList();
        }
    }
}
