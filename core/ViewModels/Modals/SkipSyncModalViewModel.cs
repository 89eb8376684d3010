using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Modals
{
    /// <summary>
    /// Shown when a project is opened while a sync runs: true once the sync is over or the user
    /// skips it, false when the user cancels.
    /// </summary>
    public class SkipSyncModalViewModel : BaseViewModel, IMvxViewModelResult<bool>
    {
        private readonly GlobalSyncService _globalSyncService;
        private readonly IMvxNavigationService _navigationService;

        public SkipSyncModalViewModel(GlobalSyncService globalSyncService, IMvxNavigationService navigationService)
        {
            _globalSyncService = globalSyncService;
            _navigationService = navigationService;
            SkipCommand = new MvxAsyncCommand(() => _navigationService.Close(this, true));
            CancelCommand = new MvxAsyncCommand(() => _navigationService.Close(this, false));
        }

        public MvxAsyncCommand SkipCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public override Task Initialize()
        {
            _globalSyncService.WhenIdle().ContinueWith(_ => _navigationService.Close(this, true), TaskScheduler.Default);
            return Task.CompletedTask;
        }
    }
}
