/*
 * A developer-mode switch backed by the feature service, plus commands to open the text samples
 * screen and to close. Reading the property asks the service each time. Writing it passes the
 * value to the service and then raises the change, so bound views read it again.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// Shows and switches developer mode (also set by the app's "features=stack.developer=…"
    /// argument).
    /// </summary>
    public class FeaturesViewModel : BaseViewModel
    {
        private readonly IFeatureService _featureService;

        public FeaturesViewModel(IFeatureService featureService, IMvxNavigationService navigationService)
        {
            _featureService = featureService;
            TextSamplesCommand = new MvxAsyncCommand(() => navigationService.Navigate<TextSamplesViewModel>());
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public bool IsDeveloperMode
        {
            get => _featureService.IsDeveloperMode;
            set
            {
                _featureService.SetDeveloperMode(value);
                RaisePropertyChanged();
            }
        }

        public MvxAsyncCommand TextSamplesCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }
    }
}
