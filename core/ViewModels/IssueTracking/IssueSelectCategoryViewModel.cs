/*
 * Starts a new issue by asking for its category. Prepare takes the draft, Initialize reads the
 * categories of the draft's project, and a selection sets the draft's category, closes this screen
 * and opens the issue detail with the draft. The detail's result is then passed on through
 * CloseCompletionSource, so whoever awaits this screen gets the issue as saved, or null.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking
{
    /// <summary>
    /// The first step of a new issue: its category (or none), then the issue's detail. The result
    /// is the detail's once it closes: the issue as saved, null when none was.
    /// </summary>
    public class IssueSelectCategoryViewModel : BaseViewModel, IMvxViewModel<Issue, Issue>
    {
        private readonly IssueService _issueService;
        private readonly IMvxNavigationService _navigationService;
        private Issue _draft;

        public IssueSelectCategoryViewModel(IssueService issueService, IMvxNavigationService navigationService)
        {
            _issueService = issueService;
            _navigationService = navigationService;
            SelectCommand = new MvxAsyncCommand<IssueCategory>(async category =>
            {
                // A null selection leaves the issue without a category.
                _draft.CategoryId = category?.Id;
                await _navigationService.Close(this);
                // TrySetResult hands the detail's result to the navigation that awaits this view
                // model; it does nothing if that was already completed.
                CloseCompletionSource?.TrySetResult(await _navigationService.Navigate<IssueDetailViewModel, Issue, Issue>(_draft));
            });
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this, null));
        }

        public IReadOnlyList<IssueCategory> Categories { get; private set; } = new List<IssueCategory>();

        public MvxAsyncCommand<IssueCategory> SelectCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public void Prepare(Issue draft) => _draft = draft;

        public override async Task Initialize()
        {
            Categories = (await _issueService.GetLookups(_draft.ProjectId)).Categories;
            await RaisePropertyChanged(nameof(Categories));
        }
    }
}
