using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// Shares a capture of the viewer: what is on screen, or the whole sheet.
    /// </summary>
    public class ShareImageViewModel : ShareFileViewModel, IMvxViewModel<DocumentViewerViewModel.ShareParameters>
    {
        private DocumentViewerViewModel.ShareParameters _parameters;
        private bool _useFullSheet;

        public ShareImageViewModel(IDeviceInfo deviceInfo, IMvxNavigationService navigationService) : base(deviceInfo, navigationService)
        {
        }

        /// <summary>
        /// Only when the capture has the whole sheet.
        /// </summary>
        public bool CanUseFullSheet => _parameters?.FullSheetFilePath != null;

        public bool UseFullSheet
        {
            get => _useFullSheet;
            set => SetProperty(ref _useFullSheet, value && CanUseFullSheet);
        }

        public override string FileName => Path.GetFileNameWithoutExtension(FilePath);

        private string FilePath => UseFullSheet ? _parameters.FullSheetFilePath : _parameters.CurrentViewFilePath;

        public void Prepare(DocumentViewerViewModel.ShareParameters parameter) => _parameters = parameter;

        protected override Task<string> GetFilePath() => Task.FromResult(FilePath);
    }
}
