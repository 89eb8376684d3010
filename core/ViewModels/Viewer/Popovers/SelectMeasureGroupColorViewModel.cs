/*
 * Gives measure groups their own popover type on top of SelectGroupColorViewModel's shared logic.
 * MeasureGroupsViewModel opens this type from its colour command.
 */
using LannoDor.Core.Services;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    public class SelectMeasureGroupColorViewModel : SelectGroupColorViewModel
    {
        public SelectMeasureGroupColorViewModel(AnnotationService service, IMvxNavigationService navigationService) : base(service, navigationService)
        {
        }
    }
}
