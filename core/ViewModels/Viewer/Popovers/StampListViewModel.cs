/*
 * Keeps Stamps as a copy of the AnnotationService's stamp list. Refresh rebuilds that copy once at
 * construction and again after each add or delete. Adding opens the platform file picker and turns
 * each returned file into a stamp, one at a time.
 */
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The project's stamps: add images as stamps, remove them.
    /// </summary>
    public class StampListViewModel : BaseViewModel
    {
        private readonly AnnotationService _service;

        public StampListViewModel(AnnotationService service, IStampManager stampManager, IMvxNavigationService navigationService)
        {
            _service = service;
            AddStampCommand = new MvxAsyncCommand(async () =>
            {
                // A null result from the picker counts as an empty list, so the list is only
                // refreshed.
                foreach (var file in await stampManager.OpenFiles() ?? Array.Empty<TakeOrSelectPhotoResult>())
                    await service.AddStamp(file);
                Refresh();
            });
            DeleteStampCommand = new MvxAsyncCommand<StampItem>(async item =>
            {
                await service.DeleteStamp(item.Stamp);
                Refresh();
            });
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
            Refresh();
        }

        public ObservableList<StampItem> Stamps { get; } = new();

        public MvxAsyncCommand AddStampCommand { get; }

        public MvxAsyncCommand<StampItem> DeleteStampCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        private void Refresh()
        {
            // Clearing and refilling rebuilds every item instead of matching old ones, so the
            // order follows the service's list.
            Stamps.Clear();
            foreach (var stamp in _service.Stamps)
                Stamps.Add(new StampItem(stamp, _service.GetStampUrl(stamp)));
        }
    }
}
