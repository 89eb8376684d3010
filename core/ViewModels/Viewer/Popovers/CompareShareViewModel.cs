/*
 * Shares the image of a comparison through ShareFileViewModel under a fixed localized file name.
 * Prepare must run first, since the file path comes from the parameters it keeps.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// Shares the capture of a comparison.
    /// </summary>
    public class CompareShareViewModel : ShareFileViewModel, IMvxViewModel<DocumentViewerViewModel.ShareParameters>
    {
        private DocumentViewerViewModel.ShareParameters _parameters;

        public CompareShareViewModel(IDeviceInfo deviceInfo, IMvxNavigationService navigationService) : base(deviceInfo, navigationService)
        {
        }

        public override string FileName => Strings.compare_share_file_name;

        public void Prepare(DocumentViewerViewModel.ShareParameters parameter) => _parameters = parameter;

        /// <summary>
        /// The path is already known, so nothing is awaited.
        /// </summary>
        protected override Task<string> GetFilePath() => Task.FromResult(_parameters.CurrentViewFilePath);
    }
}
