/*
 * Places the issue on a document stored in the local repository. Prepare offers the documents of
 * the issue's project, sorted by name. Choosing one builds a new location at the document's
 * centre, and choosing none removes the location.
 */
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Database.Repositories;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// Places the issue on a document of the project (as synced), at the middle of its first page.
    /// </summary>
    public class IssueSelectLocationModalViewModel : IssueSelectModalViewModel<Document>
    {
        private readonly EntityRepository _repository;

        public IssueSelectLocationModalViewModel(IMvxNavigationService navigationService, EntityRepository repository) : base(navigationService) =>
            _repository = repository;

        public override void Prepare(IssueDetailViewModel detail)
        {
            base.Prepare(detail);
            Options = _repository.GetAll<Document>().Where(d => d.ProjectId == detail.Issue.ProjectId).OrderBy(d => d.Name).ToList();
        }

        /// <summary>
        /// The point is half the document's width and height, so a document of 800 by 600 puts it
        /// at 400, 300.
        /// </summary>
        protected override void Apply(Issue issue, Document option) =>
            issue.Location = option == null
                ? null
                : new IssueLocation { DocumentId = option.Id, DocumentName = option.Name, X = option.Width / 2, Y = option.Height / 2 };
    }
}
