/*
 * Gives count groups their own popover type on top of SelectGroupColorViewModel, adding nothing to
 * its logic.
 */
using LannoDor.Core.Services;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    public class SelectCountColorViewModel : SelectGroupColorViewModel
    {
        public SelectCountColorViewModel(AnnotationService service, IMvxNavigationService navigationService) : base(service, navigationService)
        {
        }
    }
}
