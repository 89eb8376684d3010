using MvvmCross.Navigation;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// Places a new round smart link: the viewer moves and sizes it while this stays open, then it
    /// is linked to a document's page.
    /// </summary>
    public class CreateSmartLinkViewModel : HyperlinkEditorViewModel
    {
        public CreateSmartLinkViewModel(HyperlinkService hyperlinkService, IMvxNavigationService navigationService)
            : base(hyperlinkService, navigationService)
        {
        }

        public override void Prepare(HyperlinkViewModel link)
        {
            link.Hyperlink.HyperlinkType = HyperlinkType.SmartLink;
            link.Hyperlink.HyperlinkShape = HyperlinkShape.Circle;
            base.Prepare(link);
        }
    }
}
