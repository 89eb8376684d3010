using System.Globalization;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client.Entities;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Preferences;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The preferences screen: the account, the settings of this machine and the screens that
    /// change them.
    /// </summary>
    public class PreferencesViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IAccountService _accountService;
        private readonly PreferencesService _preferences;
        private bool _isFreePlan;

        public PreferencesViewModel(IMvxNavigationService navigationService, IAccountService accountService, PreferencesService preferences)
        {
            _navigationService = navigationService;
            _accountService = accountService;
            _preferences = preferences;

            EditProfileCommand = new MvxAsyncCommand(() => _navigationService.Navigate<EditProfileViewModel>());
            ChangePasswordCommand = new MvxAsyncCommand(() => _navigationService.Navigate<ChangePasswordViewModel>());
            SelectLanguageCommand = new MvxAsyncCommand(SelectLanguage);
            SelectTimezoneCommand = new MvxAsyncCommand(() => _navigationService.Navigate<SelectTimezoneViewModel>());
            CacheSettingsCommand = new MvxAsyncCommand(() => _navigationService.Navigate<CacheSettingsViewModel>());
            OSSLicensesCommand = new MvxAsyncCommand(() => _navigationService.Navigate<OSSLicensesViewModel>());
            CustomFormsCommand = new MvxAsyncCommand(ShowCustomForms);
            PlanCommand = new MvxAsyncCommand(() => _navigationService.Navigate<PlanProAdViewModel>(), () => IsFreePlan);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public Account Account => _accountService.Account;

        public CultureInfo Language => _preferences.CurrentLanguage;

        public TimeZoneInfo TimeZone => _preferences.TimeZone;

        public bool IsFreePlan
        {
            get => _isFreePlan;
            private set
            {
                if (SetProperty(ref _isFreePlan, value))
                {
                    PlanCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public MvxAsyncCommand EditProfileCommand { get; }

        public MvxAsyncCommand ChangePasswordCommand { get; }

        public MvxAsyncCommand SelectLanguageCommand { get; }

        public MvxAsyncCommand SelectTimezoneCommand { get; }

        public MvxAsyncCommand CacheSettingsCommand { get; }

        public MvxAsyncCommand OSSLicensesCommand { get; }

        /// <summary>
        /// Custom forms come with the paid plans: on the free plan the ad shows instead.
        /// </summary>
        public MvxAsyncCommand CustomFormsCommand { get; }

        /// <summary>
        /// The plan upsell, on the free plan.
        /// </summary>
        public MvxAsyncCommand PlanCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public override async Task Initialize()
        {
            try
            {
                IsFreePlan = !await _accountService.HasPaidPlanAsync();
            }
            catch (HttpRequestException)
            {
                // Offline: the plan stays unknown and the upsell hidden.
            }
        }

        /// <summary>
        /// The account, language and time zone may have changed in the screens opened from here.
        /// </summary>
        public override void ViewWillAppear(bool isNew = false)
        {
            RaisePropertyChanged(nameof(Account));
            RaisePropertyChanged(nameof(Language));
            RaisePropertyChanged(nameof(TimeZone));
        }

        /// <summary>
        /// The language screen, with this screen to show again once a language is chosen.
        /// </summary>
        private Task SelectLanguage()
        {
            var selectLanguage = Mvx.IoCProvider.IoCConstruct<SelectLanguageViewModel>();
            selectLanguage.CallingViewModel = this;
            return _navigationService.Navigate(selectLanguage);
        }

        private async Task ShowCustomForms()
        {
            if (await _accountService.HasPaidPlanAsync())
            {
                await _navigationService.Navigate<CustomFormSelectionViewModel>();
            }
            else
            {
                await _navigationService.Navigate<CustomFormsProAdViewModel>();
            }
        }
    }
}
