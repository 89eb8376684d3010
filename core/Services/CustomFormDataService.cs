/*
 * Lists the form templates from the service and runs one through the platform forms engine. Fill
 * passes the definition and each reference data item as compact JSON strings and waits for the
 * engine's result. Only when the form was submitted does it put a new submission record, tied to
 * the form and the signed-in account, on the service.
 */
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities.CustomForms;
using LannoDor.Core.Interfaces;
using LannoDor.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// The form templates on the service, and their filling in through the platform's forms
    /// engine.
    /// </summary>
    public class CustomFormDataService
    {
        private readonly ApiClient _client;
        private readonly IAccountService _accountService;
        private readonly ICustomFormsService _customFormsService;

        public CustomFormDataService(ApiClient client, IAccountService accountService, ICustomFormsService customFormsService)
        {
            _client = client;
            _accountService = accountService;
            _customFormsService = customFormsService;
        }

        public Task<List<CustomForm>> GetForms(CancellationToken ct = default) => _client.GetList<CustomForm>("custom-forms", ct);

        /// <summary>
        /// Shows the form until it is submitted or cancelled; a submission is saved on the service.
        /// </summary>
        public async Task<CustomFormShowResult> Fill(CustomForm form)
        {
            // Null reference data is sent as an empty list.
            var result = await _customFormsService.ShowForm(
                form.Definition.ToString(Formatting.None),
                (form.ReferenceData ?? []).Select(data => data.ToString(Formatting.None)).ToList(),
                null);
            if (result.IsSubmitted)
            {
                // Each submission gets a fresh id of 32 hex digits without dashes, used both as
                // the record's Id and as the key of the put.
                var id = Guid.NewGuid().ToString("N");
                // Needs a signed-in account, and SubmissionJson must parse as a JSON object or the
                // put never happens.
                await _client.Put("custom-form-submissions", id, new CustomFormSubmission
                {
                    Id = id,
                    FormId = form.Id,
                    AccountId = _accountService.Account.Id,
                    SubmittedAt = DateTimeOffset.UtcNow,
                    Data = JObject.Parse(result.SubmissionJson)
                });
            }

            // A cancelled or unsubmitted result comes back unchanged, so the caller can tell it
            // apart.
            return result;
        }

        public Task Cancel() => _customFormsService.CancelForm();
    }
}
