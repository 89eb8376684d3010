using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client.Entities.CustomForms;
using LannoDor.Core.Models;
using LannoDor.Core.Services;

namespace LannoDor.Core.ViewModels.Preferences
{
    /// <summary>
    /// One form, filled in on its own screen once the view shows; closes with how it ended when it
    /// is saved or cancelled, and stays to tell why it failed.
    /// </summary>
    public class CustomFormViewModel : BaseViewModel, IMvxViewModel<CustomForm, CustomFormShowResult>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly CustomFormDataService _customForms;
        private string _message;

        public CustomFormViewModel(IMvxNavigationService navigationService, CustomFormDataService customForms)
        {
            _navigationService = navigationService;
            _customForms = customForms;

            // Cancelling the form ends Fill, which closes the screen; a failed form has ended already.
            CancelCommand = new MvxAsyncCommand(() => Message != null ? _navigationService.Close(this, CustomFormShowResult.Failed(Message)) : _customForms.Cancel());
        }

        public CustomForm Form { get; private set; }

        /// <summary>
        /// Why the form failed, if it did.
        /// </summary>
        public string Message
        {
            get => _message;
            private set => SetProperty(ref _message, value);
        }

        public MvxAsyncCommand CancelCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public void Prepare(CustomForm parameter) => Form = parameter;

        public override async Task ReadyAsync()
        {
            var result = await _customForms.Fill(Form);
            if (result.FailureReason != null)
            {
                Message = result.FailureReason;
                return;
            }

            await _navigationService.Close(this, result);
        }
    }
}
