/*
 * Comment popup of a takeoff markup; every member comes from EstimatePopupViewModel, unchanged.
 */
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer
{
    public class EstimateCommentPopupViewModel : EstimatePopupViewModel
    {
        public EstimateCommentPopupViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }
    }
}
