using LannoDor.Client;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.Workflow;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.Helpers;
using LannoDor.Core.Models.Workflows;
using LannoDor.Core.Services.Entities;
using LannoDor.Core.ViewModels.Workflows;
using LannoDor.Database.Repositories;
using MvvmCross.Navigation;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Workflows (a paid-plan feature) on the service, collections "workflows" and
    /// "workflow-history", files through /api/files. What was read is kept in the local store and
    /// read from it when the service can't be reached. Every change is recorded in the history.
    /// </summary>
    public class WorkflowService
    {
        private readonly ApiClient _client;
        private readonly EntityRepository _repository;
        private readonly IAccountService _accountService;
        private readonly ILannoDorFileDownloadCache _downloadCache;
        private readonly IMvxNavigationService _navigationService;

        public WorkflowService(ApiClient client, EntityRepository repository, IAccountService accountService,
            ILannoDorFileDownloadCache downloadCache, IMvxNavigationService navigationService)
        {
            _client = client;
            _repository = repository;
            _accountService = accountService;
            _downloadCache = downloadCache;
            _navigationService = navigationService;
        }

        /// <summary>
        /// Enters the project's workflows, or the upsell screen on the free plan.
        /// </summary>
        public async Task ShowWorkflows(Project project)
        {
            if (await _accountService.HasPaidPlanAsync())
            {
                await _navigationService.Navigate<WorkflowsViewModel, Project>(project);
            }
            else
            {
                await _navigationService.Navigate<WorkflowsProAdViewModel>();
            }
        }

        public Task<List<Workflow>> GetWorkflows(Guid projectId) =>
            Fetch<Workflow>("workflows", w => w.Id, w => w.ProjectId == projectId, ("projectId", projectId));

        public Task<List<WorkflowHistoryItem>> GetHistory(Guid workflowId) =>
            Fetch<WorkflowHistoryItem>("workflow-history", h => h.Id, h => h.WorkflowId == workflowId, ("workflowId", workflowId));

        public Task<Workflow> GetWorkflow(Guid workflowId) =>
            _repository.FetchAndStore(() => _client.Get<Workflow>($"api/workflows/{workflowId}"), workflowId);

        /// <summary>
        /// The pins of workflows on the document; none on the free plan.
        /// </summary>
        public async Task<List<WorkflowPinInfo>> GetPins(Guid documentId)
        {
            if (!await _accountService.HasPaidPlanAsync())
            {
                return new List<WorkflowPinInfo>();
            }

            var workflows = await Fetch<Workflow>("workflows", w => w.Id, w => w.PinDocumentId == documentId, ("pinDocumentId", documentId));
            return workflows.Select(w => new WorkflowPinInfo(w)).ToList();
        }

        /// <summary>
        /// Saves the workflow, already changed, and records the change.
        /// </summary>
        public async Task Save(Workflow workflow, HistoryFieldAction action, string oldValue, string newValue)
        {
            var saved = await _client.Put("workflows", workflow.Id.ToString(), workflow);
            _repository.Save(saved.Id, saved);
            var account = _accountService.Account;
            var item = new WorkflowHistoryItem
            {
                Id = Guid.NewGuid(),
                WorkflowId = workflow.Id,
                Date = DateTime.UtcNow,
                AuthorName = $"{account?.FirstName} {account?.LastName}".Trim(),
                Action = action,
                OldValue = oldValue,
                NewValue = newValue
            };
            await _client.Put("workflow-history", item.Id.ToString(), item);
            _repository.Save(item.Id, item);
        }

        /// <summary>
        /// Uploads the files and attaches those uploaded to the workflow; returns the files the
        /// service refused or that couldn't be read.
        /// </summary>
        public async Task<List<SelectFileResult>> AttachFiles(Workflow workflow, IEnumerable<SelectFileResult> files)
        {
            var failed = new List<SelectFileResult>();
            var added = new List<WorkflowAttachment>();
            foreach (var file in files)
            {
                try
                {
                    var fileId = Guid.NewGuid().ToString("N");
                    await _client.PutFile(fileId, await File.ReadAllBytesAsync(file.FullPath));
                    added.Add(new WorkflowAttachment { FileId = fileId, Name = file.Filename, Size = file.Size });
                }
                catch (Exception e) when (e is HttpRequestException or IOException or UnauthorizedAccessException)
                {
                    e.LogException($"Could not attach {file.Filename}");
                    failed.Add(file);
                }
            }

            if (added.Count > 0)
            {
                workflow.Attachments = workflow.Attachments.Concat(added).ToList();
                await Save(workflow, HistoryFieldAction.FileAdded, null, string.Join(", ", added.Select(a => a.Name)));
            }

            return failed;
        }

        public async Task RemoveAttachment(Workflow workflow, WorkflowAttachment attachment)
        {
            workflow.Attachments = workflow.Attachments.Where(a => a.FileId != attachment.FileId).ToList();
            await Save(workflow, HistoryFieldAction.FileRemoved, attachment.Name, null);
            await _client.Delete($"api/files/{attachment.FileId}");
        }

        /// <summary>
        /// The local path of a workflow file (an attachment, a pin's page image), downloaded once.
        /// </summary>
        public Task<string> GetFile(string fileId) => _downloadCache.GetOrDownloadFile(_client.FileUrl(fileId).AbsoluteUri);

        /// <summary>
        /// The collection's documents matching the filters, replacing those stored that match
        /// isStored; the stored ones when the service can't be reached.
        /// </summary>
        private Task<List<T>> Fetch<T>(string collection, Func<T, Guid> id, Func<T, bool> isStored, params (string, object)[] filters) =>
            _repository.FetchAndStore(() => _client.GetList<T>(collection, default, filters), isStored, i => id(i));
    }
}
