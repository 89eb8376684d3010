using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using LannoDor.Client.Entities;
using LannoDor.Core.Messages.Documents;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.ViewModels.Documents.Modals
{
    /// <summary>
    /// The top level of the link-documents modal, opened with the project's id; its result is the
    /// chosen document's id, or null.
    /// </summary>
    public class LinkDocumentsRootViewModel : LinkDocumentsViewModel<Guid>
    {
        private readonly MvxSubscriptionToken _closeToken;

        public LinkDocumentsRootViewModel(IMvxNavigationService navigationService, IMvxMessenger messenger, EntityRepository repository)
            : base(navigationService, messenger, repository)
        {
            _closeToken = messenger.Subscribe<CloseLinkDocumentsModalMessage>(_ => Close(null));
        }

        public override void Prepare(Guid projectId) => Load(Repository.Get<Project>(projectId)?.Name, projectId, null);

        public override void ViewDestroy(bool viewFinishing = true)
        {
            _closeToken.Dispose();
            base.ViewDestroy(viewFinishing);
        }
    }
}
