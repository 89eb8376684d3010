/*
 * Edits the photos of a pending completion. Prepare copies the completion's photos into the
 * working list, so edits stay local until Done, and Save then replaces the completion's list with
 * the final one. Closing without Done leaves the completion as it was.
 */
using LannoDor.Core.Models;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// The photos showing the issue done, for its completion.
    /// </summary>
    public class IssueSelectPhotoCompleteViewModel : IssuePhotosViewModel, IMvxViewModel<IssueCompleteViewModel>
    {
        private IssueCompleteViewModel _completion;

        public IssueSelectPhotoCompleteViewModel(IssueService issueService, IPhotoManager photoManager, IMvxNavigationService navigationService)
            : base(issueService, photoManager, navigationService)
        {
        }

        public void Prepare(IssueCompleteViewModel completion)
        {
            _completion = completion;
            foreach (var photo in completion.Photos)
                Photos.Add(photo);
        }

        protected override Task Save(IReadOnlyList<IssuePhoto> photos)
        {
            // Clearing and refilling keeps the same collection instance that the completion and
            // its view hold.
            _completion.Photos.Clear();
            foreach (var photo in photos)
                _completion.Photos.Add(photo);
            return Task.CompletedTask;
        }
    }
}
