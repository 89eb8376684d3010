using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using LannoDor.Client.Entities;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.ViewModels.Documents.Modals
{
    /// <summary>
    /// A folder level of the link-documents modal; its view closes it on CloseLinkDocumentsModalMessage.
    /// </summary>
    public class LinkDocumentsChildViewModel : LinkDocumentsViewModel<Folder>
    {
        public LinkDocumentsChildViewModel(IMvxNavigationService navigationService, IMvxMessenger messenger, EntityRepository repository)
            : base(navigationService, messenger, repository)
        {
        }

        public override void Prepare(Folder folder) => Load(folder.Name, folder.ProjectId, folder.Id);
    }
}
