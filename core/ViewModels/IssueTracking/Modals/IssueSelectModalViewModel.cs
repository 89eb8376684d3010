using LannoDor.Client.Entities.IssueTracking;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// Sets a field of the issue to one of Options, or clears it when no option is given, then closes.
    /// </summary>
    public abstract class IssueSelectModalViewModel<T> : IssueModalViewModel
    {
        protected IssueSelectModalViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            SelectCommand = new MvxAsyncCommand<T>(async option =>
            {
                await Detail.Apply(issue => Apply(issue, option));
                await NavigationService.Close(this);
            });
        }

        public IReadOnlyList<T> Options { get; protected set; } = new List<T>();

        public MvxAsyncCommand<T> SelectCommand { get; }

        protected abstract void Apply(Issue issue, T option);
    }
}
