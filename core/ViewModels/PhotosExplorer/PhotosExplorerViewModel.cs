/*
 * Lists a project's photos from the shared photo service, optionally narrowed to one source, with
 * refresh, add, source-filter and close commands. Prepare must run before Initialize or
 * RefreshCommand, since both load by the project's id. Photos is rebuilt on every read, so a
 * change to the service's collection or to Source raises a change notice for it rather than
 * updating a stored list.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.IssueTracking;
using LannoDor.Core.ViewModels.PhotosExplorer.Popovers;
using LannoDor.Core.ViewModels.Viewer.Popovers;
using LannoDor.Core.Extensions;

namespace LannoDor.Core.ViewModels.PhotosExplorer
{
    /// <summary>
    /// A project's photos, newest first, all of them or those of one source.
    /// </summary>
    public class PhotosExplorerViewModel : BasePhotoViewModel, IMvxViewModel<Project>
    {
        private PhotoSource? _source;

        public PhotosExplorerViewModel(PhotoService photoService, IPhotoManager photoManager, IMvxNavigationService navigationService)
            : base(photoService, photoManager, navigationService)
        {
            // Photos is computed, so the view only reads it again when told; this forwards each
            // change of the service's collection.
            PhotoService.PhotoViewModels.CollectionChanged += (_, _) => RaisePropertyChanged(nameof(Photos));
            RefreshCommand = new MvxAsyncCommand(() => PhotoService.Load(Project.Id));
            AddPhotoCommand = new MvxAsyncCommand<object>(view => NavigationService.ShowPopover<AddPhotoMenuViewModel, BasePhotoViewModel>(this, view, this));
            ShowSourceFilterCommand = new MvxAsyncCommand<object>(view =>
                NavigationService.ShowPopover<PhotosSourceFilterViewModel, PhotosExplorerViewModel>(this, view, this));
            CloseCommand = new MvxAsyncCommand(() => NavigationService.Close(this));
        }

        public Project Project { get; private set; }

        /// <summary>
        /// The source whose photos are shown; null for all.
        /// </summary>
        public PhotoSource? Source
        {
            get => _source;
            set
            {
                // SetProperty returns false when the value is unchanged, so the list is only
                // filtered again after a real change.
                if (SetProperty(ref _source, value))
                    RaisePropertyChanged(nameof(Photos));
            }
        }

        /// <summary>
        /// With Source null every photo passes; with a source set, only photos with that source
        /// remain, in the service's order.
        /// </summary>
        public override IReadOnlyList<PhotoViewModel> Photos => PhotoService.PhotoViewModels.Where(p => Source == null || p.Photo.Source == Source).ToList();

        public MvxAsyncCommand RefreshCommand { get; }

        /// <summary>
        /// Parameter: the view the add menu opens next to.
        /// </summary>
        public MvxAsyncCommand<object> AddPhotoCommand { get; }

        /// <summary>
        /// Parameter: the view the source filter opens next to.
        /// </summary>
        public MvxAsyncCommand<object> ShowSourceFilterCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Project project) => Project = project;

        /// <summary>
        /// Loading fills the service's collection, and its change handler then refreshes Photos.
        /// </summary>
        public override Task Initialize() => PhotoService.Load(Project.Id);
    }
}
