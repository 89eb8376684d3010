/*
 * Loads the issue's change history when the modal initializes and lists it in the reverse of the
 * order the service returns. Picking an entry opens the detail view, with that entry as its
 * navigation parameter.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// The changes of the issue, newest first; each opens its detail.
    /// </summary>
    public class IssueHistoryViewModel : IssueModalViewModel
    {
        private readonly IssueService _issueService;

        public IssueHistoryViewModel(IMvxNavigationService navigationService, IssueService issueService) : base(navigationService)
        {
            _issueService = issueService;
            ShowDetailCommand = new MvxAsyncCommand<IssueHistoryEntry>(entry => NavigationService.Navigate<IssueHistoryDetailViewModel, IssueHistoryEntry>(entry));
        }

        public IReadOnlyList<IssueHistoryEntry> Entries { get; private set; } = new List<IssueHistoryEntry>();

        public MvxAsyncCommand<IssueHistoryEntry> ShowDetailCommand { get; }

        public override async Task Initialize()
        {
            // AsEnumerable makes Reverse the LINQ operator, which yields a reversed copy instead
            // of reordering the fetched collection in place.
            Entries = (await _issueService.GetHistory(Detail.Issue.Id)).AsEnumerable().Reverse().ToList();
            await RaisePropertyChanged(nameof(Entries));
        }
    }
}
