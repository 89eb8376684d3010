/*
 * Offers a fixed list of six hex colours. Choosing one writes it to the ComparedSheetViewModel
 * passed in Prepare and closes the popover.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// Chooses the colour a compared sheet is drawn in when the sheets are stacked.
    /// </summary>
    public class SelectCompareColorViewModel : BaseViewModel, IMvxViewModel<ComparedSheetViewModel>
    {
        private ComparedSheetViewModel _sheet;

        public SelectCompareColorViewModel(IMvxNavigationService navigationService)
        {
            SelectCommand = new MvxAsyncCommand<string>(async color =>
            {
                // The sheet keeps its colour as a hex string from Colors, not as an annotation
                // Color. Prepare must have run before this.
                _sheet.Color = color;
                await navigationService.Close(this);
            });
        }

        public IReadOnlyList<string> Colors { get; } = ["#E53935", "#1E88E5", "#43A047", "#FB8C00", "#8E24AA", "#000000"];

        public MvxAsyncCommand<string> SelectCommand { get; }

        public void Prepare(ComparedSheetViewModel sheet) => _sheet = sheet;
    }
}
