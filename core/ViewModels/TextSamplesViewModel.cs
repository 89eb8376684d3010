using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// A developer screen showing a sample text in the app's text sizes.
    /// </summary>
    public class TextSamplesViewModel : BaseViewModel
    {
        public TextSamplesViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string SampleText => Localize("text_samples_sample");

        public MvxAsyncCommand CloseCommand { get; }
    }
}
