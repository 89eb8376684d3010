using LannoDor.Client.Entities.IssueTracking;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// One change of an issue: who made it, when, and the value before and after.
    /// </summary>
    public class IssueHistoryDetailViewModel : BaseViewModel, IMvxViewModel<IssueHistoryEntry>
    {
        public IssueHistoryDetailViewModel(IMvxNavigationService navigationService) =>
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));

        public IssueHistoryEntry Entry { get; private set; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(IssueHistoryEntry entry) => Entry = entry;
    }
}
