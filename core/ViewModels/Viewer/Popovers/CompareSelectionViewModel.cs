using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The document's other revisions, newest first; choosing one compares it with the document.
    /// </summary>
    public class CompareSelectionViewModel : BaseViewModel, IMvxViewModel<Document>
    {
        private readonly DocumentViewerService _viewerService;
        private Document _document;
        private IReadOnlyList<CompareItemViewModel> _items = [];

        public CompareSelectionViewModel(DocumentViewerService viewerService, IMvxNavigationService navigationService)
        {
            _viewerService = viewerService;
            CompareCommand = new MvxAsyncCommand<CompareItemViewModel>(async item =>
            {
                await navigationService.Close(this);
                await navigationService.Navigate<ComparerViewViewModel, CompareItemViewModel>(item);
            }, item => item != null);
        }

        public IReadOnlyList<CompareItemViewModel> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        public MvxAsyncCommand<CompareItemViewModel> CompareCommand { get; }

        public void Prepare(Document document) => _document = document;

        public override async Task Initialize() =>
            Items = (await _viewerService.GetRevisions(_document.Id)).Where(r => r.RevisionDocumentId != _document.Id)
                .Select(r => new CompareItemViewModel(_document, r)).ToList();
    }
}
