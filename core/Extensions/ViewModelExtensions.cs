using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels;

namespace LannoDor.Core.Extensions
{
    public static class ViewModelExtensions
    {
        /// <summary>
        /// Gives a LannoDor view model the view model that opened it; returns false for other view
        /// models.
        /// </summary>
        public static bool TrySetCallingViewModel(this IMvxViewModel viewModel, IMvxViewModel callingViewModel)
        {
            if (viewModel is not BaseViewModel baseViewModel)
                return false;

            baseViewModel.CallingViewModel = callingViewModel;
            return true;
        }
    }
}
