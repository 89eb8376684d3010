/*
 * Lists the smart links passed in and hides, shows, edits or deletes them. Prepare keeps only
 * links of type SmartLink, AllHidden writes its value to every listed link, and editing closes
 * this popover before opening the editor at the link's element.
 */
using System.Collections.ObjectModel;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The smart links of the page shown: show or hide them, edit or delete one.
    /// </summary>
    public class ManageSmartLinksViewModel : BaseViewModel, IMvxViewModel<IEnumerable<HyperlinkViewModel>>
    {
        private bool _allHidden;

        public ManageSmartLinksViewModel(HyperlinkService hyperlinkService, IMvxNavigationService navigationService)
        {
            EditCommand = new MvxAsyncCommand<HyperlinkViewModel>(async link =>
            {
                await navigationService.Close(this);
                await LinkPopovers.ShowLinkPopover<EditSmartLinkViewModel, HyperlinkViewModel>(link, link.View);
            });
            DeleteCommand = new MvxAsyncCommand<HyperlinkViewModel>(async link =>
            {
                await hyperlinkService.Delete(link.Hyperlink);
                // The entry leaves the list only after the delete call completes; if that call
                // throws, the link stays listed.
                SmartLinks.Remove(link);
            });
        }

        public ObservableCollection<HyperlinkViewModel> SmartLinks { get; } = [];

        /// <summary>
        /// Hides or shows every smart link of the page.
        /// </summary>
        public bool AllHidden
        {
            get => _allHidden;
            set
            {
                // An unchanged value returns early, so links hidden one by one are left as they
                // are.
                if (!SetProperty(ref _allHidden, value))
                    return;
                foreach (var link in SmartLinks)
                    link.Hidden = value;
            }
        }

        public MvxAsyncCommand<HyperlinkViewModel> EditCommand { get; }

        public MvxAsyncCommand<HyperlinkViewModel> DeleteCommand { get; }

        public void Prepare(IEnumerable<HyperlinkViewModel> links)
        {
            foreach (var link in links.Where(l => l.Hyperlink.HyperlinkType == HyperlinkType.SmartLink))
                SmartLinks.Add(link);
            // Written to the field, not the property, so no link's Hidden is changed here; an
            // empty list starts as not hidden.
            _allHidden = SmartLinks.Count > 0 && SmartLinks.All(l => l.Hidden);
        }
    }
}
