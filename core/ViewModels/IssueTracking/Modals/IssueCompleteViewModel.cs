/*
 * Marks the issue Completed, with an optional comment and photos. AddPhotosCommand opens the photo
 * picker with this modal as its parameter, and that picker writes its result back into Photos.
 * CompleteCommand then posts one comment carrying the text and the photo ids, hands the status
 * change to the detail and closes.
 */
using System.Collections.ObjectModel;
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Models;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// Completes the issue; a comment and photos of the work go with it as a comment.
    /// </summary>
    public class IssueCompleteViewModel : IssueModalViewModel
    {
        private string _comment;

        public IssueCompleteViewModel(IMvxNavigationService navigationService, IssueService issueService) : base(navigationService)
        {
            AddPhotosCommand = new MvxAsyncCommand(() => NavigationService.Navigate<IssueSelectPhotoCompleteViewModel, IssueCompleteViewModel>(this));
            CompleteCommand = new MvxAsyncCommand(async () =>
            {
                // A comment is posted when there is text or at least one photo, so photos alone
                // still reach the issue; with neither, only the status changes.
                if (!string.IsNullOrWhiteSpace(Comment) || Photos.Count > 0)
                    await issueService.AddComment(Detail.Issue, Comment, Photos.Select(p => p.Id).ToList());
                await Detail.Apply(issue => issue.Status = IssueStatus.Completed);
                await NavigationService.Close(this);
            });
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public ObservableCollection<IssuePhoto> Photos { get; } = new();

        public MvxAsyncCommand AddPhotosCommand { get; }

        public MvxAsyncCommand CompleteCommand { get; }
    }
}
