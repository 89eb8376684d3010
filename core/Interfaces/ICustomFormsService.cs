#nullable enable

using System.Collections.Generic;
using System.Threading.Tasks;
using LannoDor.Core.Models;

namespace LannoDor.Core.Interfaces
{
    /// <summary>
    /// Custom forms filled in through the platform's forms engine. The string results of the
    /// account calls are the engine's JSON answers, or null.
    /// </summary>
    public interface ICustomFormsService
    {
        bool IsSupported { get; }

        bool SupportsSync { get; }

        bool SupportsDrafts { get; }

        /// <summary>
        /// The form format ShowForm expects.
        /// </summary>
        CustomFormFormat RequiredFormat { get; }

        Task Initialize();

        /// <summary>
        /// Describes the engine; null when there is none.
        /// </summary>
        Task<string?> Probe();

        /// <summary>
        /// Shows the form until the user submits or cancels it.
        /// </summary>
        Task<CustomFormShowResult> ShowForm(string formJson, IReadOnlyList<string> referenceDataSets, string draftJson);

        Task CancelForm();

        Task DeleteSubmissionArtifacts(string submissionGuid);

        Task DeleteDraftFiles(IReadOnlyList<string> filePaths, bool wholeDraft);

        Task<string?> Sync(string username, string token);

        Task<string?> GetFormsAndSubmissions(string username);

        Task<string?> ShowFormById(string username, int formId);

        Task<string?> ShowSubmission(string username, string guid);

        Task<string?> DeleteSubmission(string username, string guid);

        Task<string?> ClearData();
    }
}
