using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// The filters of the issues list.
    /// </summary>
    public class IssuesListFilterViewModel : IssuesFilterViewModel, IMvxViewModel<IssuesViewModel>
    {
        public void Prepare(IssuesViewModel list) => Load(list.Filter, list.Lookups);
    }
}
