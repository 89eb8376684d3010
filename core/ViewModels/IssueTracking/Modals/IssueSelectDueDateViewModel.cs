/*
 * Picks or clears the issue's due date. Prepare starts the picker at the current due date, or at
 * today when none is set. Save and Clear both hand the result to the detail and then close.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    public class IssueSelectDueDateViewModel : IssueModalViewModel
    {
        private DateTime? _dueDate;

        public IssueSelectDueDateViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            // .Date drops the time of day, so a pick of 14:30 on a given day is stored as midnight
            // of that day.
            SaveCommand = new MvxAsyncCommand(() => Save(DueDate?.Date));
            ClearCommand = new MvxAsyncCommand(() => Save(null));
        }

        public DateTime? DueDate
        {
            get => _dueDate;
            set => SetProperty(ref _dueDate, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand ClearCommand { get; }

        public override void Prepare(IssueDetailViewModel detail)
        {
            base.Prepare(detail);
            DueDate = detail.Issue.DueDate ?? DateTime.Today;
        }

        private async Task Save(DateTime? dueDate)
        {
            await Detail.Apply(issue => issue.DueDate = dueDate);
            await NavigationService.Close(this);
        }
    }
}
