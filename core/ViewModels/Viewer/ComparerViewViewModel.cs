using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Viewer.Popovers;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// Compares a document with one of its revisions, side by side or stacked in colours.
    /// </summary>
    public class ComparerViewViewModel : BaseViewModel, IMvxViewModel<CompareItemViewModel>
    {
        private readonly DocumentViewerService _viewerService;
        private bool _isSideBySide = true;
        private bool _isFlipped;
        private bool _isAlignMode;
        private bool _isCancelRequested;

        public ComparerViewViewModel(DocumentViewerService viewerService, IMvxNavigationService navigationService)
        {
            _viewerService = viewerService;
            ShowSideBySideCommand = new MvxCommand(() => IsSideBySide = true);
            ShowStackedCommand = new MvxCommand(() => IsSideBySide = false);
            FlipCommand = new MvxCommand(() => IsFlipped = !IsFlipped);
            CancelAlignCommand = new MvxCommand(() =>
            {
                // The stacked viewer puts the layer back as it was when align mode began.
                IsCancelRequested = true;
                IsAlignMode = false;
                IsCancelRequested = false;
            });
            SelectColorCommand = new MvxAsyncCommand<ComparedSheetViewModel>(sheet =>
                LinkPopovers.ShowLinkPopover<SelectCompareColorViewModel, ComparedSheetViewModel>(sheet, null, this));
            ShareCommand = new MvxAsyncCommand<DocumentViewerViewModel.ShareParameters>(parameters =>
                LinkPopovers.ShowLinkPopover<CompareShareViewModel, DocumentViewerViewModel.ShareParameters>(parameters, parameters.OriginatingView, this));
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        /// <summary>
        /// The document as it is now.
        /// </summary>
        public ComparedSheetViewModel Current { get; private set; }

        /// <summary>
        /// The revision it is compared with.
        /// </summary>
        public ComparedSheetViewModel Previous { get; private set; }

        public bool IsSideBySide
        {
            get => _isSideBySide;
            set => SetProperty(ref _isSideBySide, value);
        }

        /// <summary>
        /// Stacked: the revision is drawn over the document instead of under it.
        /// </summary>
        public bool IsFlipped
        {
            get => _isFlipped;
            set => SetProperty(ref _isFlipped, value);
        }

        /// <summary>
        /// Stacked: the arrows and zoom buttons nudge and scale the top layer onto the other.
        /// </summary>
        public bool IsAlignMode
        {
            get => _isAlignMode;
            set => SetProperty(ref _isAlignMode, value);
        }

        /// <summary>
        /// Set for a moment to undo the alignment made since align mode began.
        /// </summary>
        public bool IsCancelRequested
        {
            get => _isCancelRequested;
            private set => SetProperty(ref _isCancelRequested, value);
        }

        public MvxCommand ShowSideBySideCommand { get; }

        public MvxCommand ShowStackedCommand { get; }

        public MvxCommand FlipCommand { get; }

        public MvxCommand CancelAlignCommand { get; }

        public MvxAsyncCommand<ComparedSheetViewModel> SelectColorCommand { get; }

        /// <summary>
        /// Parameter: the capture PrintScreenCompareBehavior made.
        /// </summary>
        public MvxAsyncCommand<DocumentViewerViewModel.ShareParameters> ShareCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(CompareItemViewModel item)
        {
            Current = new ComparedSheetViewModel(item.Document.Name, item.Document.Id, item.Document.ProjectId, "#1E88E5");
            Previous = new ComparedSheetViewModel(item.Name, item.Revision.RevisionDocumentId, item.Document.ProjectId, "#E53935");
        }

        public override async Task Initialize()
        {
            await Load(Current);
            await Load(Previous);
        }

        private async Task Load(ComparedSheetViewModel sheet)
        {
            var page = (await _viewerService.GetPages(sheet.DocumentId)).FirstOrDefault();
            if (page == null)
                return;
            sheet.Tiles = _viewerService.GetTiles(page);
            sheet.BackgroundImage = _viewerService.GetPageImageUrl(page).AbsoluteUri;
            sheet.ImageWidth = page.Width / (double)DocumentViewerViewModel.PixelsPerLayerUnit;
            sheet.ImageHeight = page.Height / (double)DocumentViewerViewModel.PixelsPerLayerUnit;
            await sheet.RaiseAllPropertiesChanged();
        }
    }
}
