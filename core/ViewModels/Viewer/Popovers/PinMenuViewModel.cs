using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The pins a tap places on the page: a photo or a file pin.
    /// </summary>
    public class PinMenuViewModel : BaseViewModel
    {
        public PinMenuViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            SelectPinCommand = new MvxAsyncCommand<AnnotationType>(async type =>
            {
                service.SelectTool(type);
                await navigationService.Close(this);
            });
        }

        public IEnumerable<AnnotationType> Pins { get; } = new[] { AnnotationType.Photo, AnnotationType.File };

        public MvxAsyncCommand<AnnotationType> SelectPinCommand { get; }
    }
}
