/*
 * Sticky-note popup of a takeoff markup; all of its behaviour comes from EstimatePopupViewModel.
 */
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer
{
    public class EstimateStickyNotePopupViewModel : EstimatePopupViewModel
    {
        public EstimateStickyNotePopupViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }
    }
}
