/*
 * Offers the sources for the issues list: one entry for all issues, then one per document that
 * holds at least one placed issue, sorted by name. Picking an entry writes its document id into
 * the list's filter, tells the filter's listeners, and closes.
 */
using LannoDor.Core.ViewModels.Filters;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// Where the listed issues come from: all of them, or those placed on one document.
    /// </summary>
    public class IssuesSourceFilterViewModel : BaseViewModel, IMvxViewModel<IssuesViewModel>
    {
        private readonly IMvxNavigationService _navigationService;

        public IssuesSourceFilterViewModel(IMvxNavigationService navigationService) => _navigationService = navigationService;

        public IReadOnlyList<FilterItemViewModel> Sources { get; private set; } = new List<FilterItemViewModel>();

        public void Prepare(IssuesViewModel list)
        {
            var documents = list.AllIssues.Select(i => i.Issue.Location).Where(l => l != null)
                .GroupBy(l => l.DocumentId).Select(g => (Id: (Guid?)g.Key, Name: g.First().DocumentName)).OrderBy(d => d.Name);
            // The all-issues entry has a null id, so it starts selected when the filter has no
            // document; the Guid? cast above lets it share the tuple type. Issues placed on A, A
            // and B give the entries All, A, B.
            Sources = documents.Prepend((null, Strings.issue_source_all)).Select(d => new FilterItemViewModel(d.Name, false, list.Filter.DocumentId == d.Id, selected =>
            {
                if (!selected)
                    return;
                list.Filter.DocumentId = d.Id;
                list.Filter.RaiseChanged();
                _ = _navigationService.Close(this);
            })).ToList();
        }
    }
}
