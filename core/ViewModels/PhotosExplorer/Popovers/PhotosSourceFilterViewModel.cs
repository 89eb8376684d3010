/*
 * Turns the explorer given in Prepare into three filter items: all photos (a null source), camera
 * and file. Each item is told whether its source equals the explorer's current Source. Picking an
 * item writes that source back to the explorer and closes the popover.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.ViewModels.Filters;

namespace LannoDor.Core.ViewModels.PhotosExplorer.Popovers
{
    /// <summary>
    /// Which photos the explorer shows: all of them, or those of one source.
    /// </summary>
    public class PhotosSourceFilterViewModel : BaseViewModel, IMvxViewModel<PhotosExplorerViewModel>
    {
        private readonly IMvxNavigationService _navigationService;

        public PhotosSourceFilterViewModel(IMvxNavigationService navigationService) => _navigationService = navigationService;

        public IReadOnlyList<FilterItemViewModel> Sources { get; private set; } = new List<FilterItemViewModel>();

        public void Prepare(PhotosExplorerViewModel explorer)
        {
            var sources = new (PhotoSource? Source, string Name)[]
            {
                (null, Strings.photo_source_all), (PhotoSource.Camera, Strings.photo_source_camera), (PhotoSource.File, Strings.photo_source_file)
            };
            // Each callback ignores deselection. On selection, it sets explorer.Source and starts
            // the close without awaiting it. For example, picking Camera sets Source to
            // PhotoSource.Camera, while the "all" item sets it to null.
            Sources = sources.Select(s => new FilterItemViewModel(s.Name, false, explorer.Source == s.Source, selected =>
            {
                if (!selected)
                    return;
                explorer.Source = s.Source;
                _ = _navigationService.Close(this);
            })).ToList();
        }
    }
}
