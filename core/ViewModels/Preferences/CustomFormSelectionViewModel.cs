/*
 * Loads the service's form templates during Initialize. When a form is chosen, it opens that form
 * on its own screen and waits for the screen's result. SelectedForm holds the form while its
 * screen is open and is reset however that ends. Message reports the outcome. Cancel and Close
 * both call the data service's Cancel.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using LannoDor.Client.Entities.CustomForms;
using LannoDor.Core.Models;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// The form templates of the service; the chosen one opens on its own screen (CustomFormViewModel),
    /// in the forms engine's page, and is saved when submitted.
    /// </summary>
    public class CustomFormSelectionViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly CustomFormDataService _customForms;
        /// <summary>
        /// Starts as an empty list, so the view has something to bind to before Initialize
        /// finishes.
        /// </summary>
        private List<CustomForm> _forms = [];
        private CustomForm _selectedForm;
        private string _message;

        public CustomFormSelectionViewModel(IMvxNavigationService navigationService, CustomFormDataService customForms)
        {
            _navigationService = navigationService;
            _customForms = customForms;

            // Can execute only when it is given a non-null form.
            FillFormCommand = new MvxAsyncCommand<CustomForm>(FillForm, form => form != null);
            // allowConcurrentExecutions lets this command start again while an earlier run is
            // still pending.
            CancelCommand = new MvxAsyncCommand(_customForms.Cancel, allowConcurrentExecutions: true);
            // Cancels any form in progress before closing this screen.
            CloseCommand = new MvxAsyncCommand(async () =>
            {
                await _customForms.Cancel();
                await _navigationService.Close(this);
            }, allowConcurrentExecutions: true);
        }

        public List<CustomForm> Forms
        {
            get => _forms;
            private set => SetProperty(ref _forms, value);
        }

        /// <summary>
        /// The form being filled in, or null.
        /// </summary>
        public CustomForm SelectedForm
        {
            get => _selectedForm;
            private set => SetProperty(ref _selectedForm, value);
        }

        /// <summary>
        /// How the last form ended: saved, or why it failed.
        /// </summary>
        public string Message
        {
            get => _message;
            private set => SetProperty(ref _message, value);
        }

        public MvxAsyncCommand<CustomForm> FillFormCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public override async Task Initialize()
        {
            Forms = await _customForms.GetForms();
        }

        private async Task FillForm(CustomForm form)
        {
            SelectedForm = form;
            Message = null;
            try
            {
                // Does not return until the form screen closes with its result.
                var result = await _navigationService.Navigate<CustomFormViewModel, CustomForm, CustomFormShowResult>(form);
                // A null result, meaning the screen closed without one, clears the message. A
                // submitted result shows the saved text. Otherwise the failure reason is shown,
                // and that reason may itself be null.
                Message = result == null ? null : result.IsSubmitted ? Localize("custom_forms_saved") : result.FailureReason;
            }
            finally
            {
                // Placed in finally so the selection is cleared even if navigation throws.
                SelectedForm = null;
            }
        }
    }
}
