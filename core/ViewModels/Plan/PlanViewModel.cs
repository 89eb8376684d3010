/*
 * Asks the account service once, during Initialize, whether the account has a paid plan. It then
 * shows the localized text for the answer. Until the answer arrives, PlanText holds no text.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Plan
{
    /// <summary>
    /// The account's plan, as the service tells it.
    /// </summary>
    public class PlanViewModel : BaseViewModel
    {
        private readonly IAccountService _accountService;
        private string _planText;

        public PlanViewModel(IAccountService accountService, IMvxNavigationService navigationService)
        {
            _accountService = accountService;
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        /// <summary>
        /// Empty until the service answered.
        /// </summary>
        public string PlanText
        {
            get => _planText;
            private set => SetProperty(ref _planText, value);
        }

        public MvxAsyncCommand CloseCommand { get; }

        /// <summary>
        /// Only HttpRequestException is caught; it is logged and replaced by the
        /// unreachable-service text. Any other exception propagates out of Initialize.
        /// </summary>
        public override async Task Initialize()
        {
            try
            {
                // A true answer selects the key plan_paid, and false selects plan_free.
                PlanText = Localize(await _accountService.HasPaidPlanAsync() ? "plan_paid" : "plan_free");
            }
            catch (HttpRequestException e)
            {
                e.LogException("The plan could not be read");
                PlanText = Localize("error_service_unreachable");
            }
        }
    }
}
