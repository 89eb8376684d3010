using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// Changes the target of a smart link, whose area the viewer lets move and size meanwhile,
    /// or deletes it.
    /// </summary>
    public class EditSmartLinkViewModel : EditHyperlinkViewModel
    {
        public EditSmartLinkViewModel(HyperlinkService hyperlinkService, IMvxNavigationService navigationService)
            : base(hyperlinkService, navigationService)
        {
        }
    }
}
