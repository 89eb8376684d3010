using Newtonsoft.Json.Linq;

namespace LannoDor.Client.Entities.CustomForms
{
    /// <summary>
    /// A filled-in form, kept in the service's custom-form-submissions collection.
    /// </summary>
    public class CustomFormSubmission
    {
        public string Id { get; set; }
        public string FormId { get; set; }
        public string AccountId { get; set; }
        public DateTimeOffset SubmittedAt { get; set; }
        public JObject Data { get; set; }
    }
}
