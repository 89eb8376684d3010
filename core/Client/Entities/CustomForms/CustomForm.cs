using Newtonsoft.Json.Linq;

namespace LannoDor.Client.Entities.CustomForms
{
    /// <summary>
    /// A form template of the service's custom-forms collection: its definition in the forms
    /// engine's JSON, and the reference data sets its choices come from.
    /// </summary>
    public class CustomForm
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public JObject Definition { get; set; }
        public List<JObject> ReferenceData { get; set; }
    }
}
