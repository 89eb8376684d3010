/*
 * Edits the issue's photos. Prepare copies the detail's current photos into the working list. Save
 * hands the detail a change that replaces the issue's photo ids with those of the final list, in
 * its order, so removed photos drop out.
 */
using LannoDor.Core.Models;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// The photos of the issue.
    /// </summary>
    public class IssueSelectPhotoViewModel : IssuePhotosViewModel, IMvxViewModel<IssueDetailViewModel>
    {
        private IssueDetailViewModel _detail;

        public IssueSelectPhotoViewModel(IssueService issueService, IPhotoManager photoManager, IMvxNavigationService navigationService)
            : base(issueService, photoManager, navigationService)
        {
        }

        public void Prepare(IssueDetailViewModel detail)
        {
            _detail = detail;
            foreach (var photo in detail.Photos)
                Photos.Add(photo);
        }

        protected override Task Save(IReadOnlyList<IssuePhoto> photos) => _detail.Apply(issue => issue.PhotoIds = photos.Select(p => p.Id).ToList());
    }
}
