/*
 * Base for the modals opened from the issue detail: MvvmCross passes the detail as the navigation
 * parameter, and Prepare keeps it in Detail for subclasses to read and change the issue.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// A modal of the issue detail, working on the issue under edit.
    /// </summary>
    public abstract class IssueModalViewModel : BaseViewModel, IMvxViewModel<IssueDetailViewModel>
    {
        protected IssueModalViewModel(IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
            CloseCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
        }

        public IssueDetailViewModel Detail { get; private set; }

        public MvxAsyncCommand CloseCommand { get; }

        protected IMvxNavigationService NavigationService { get; }

        /// <summary>
        /// MvvmCross calls Prepare before Initialize, so Detail is set when subclasses load data;
        /// overrides must call this base.
        /// </summary>
        public virtual void Prepare(IssueDetailViewModel detail) => Detail = detail;
    }
}
