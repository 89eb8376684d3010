using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// Links a new area of a page (the temporary link) to a document's page.
    /// </summary>
    public class CreateHyperlinkViewModel : HyperlinkEditorViewModel
    {
        public CreateHyperlinkViewModel(HyperlinkService hyperlinkService, IMvxNavigationService navigationService)
            : base(hyperlinkService, navigationService)
        {
        }
    }
}
