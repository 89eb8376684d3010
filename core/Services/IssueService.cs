/*
 * Reads go through the repository's FetchAndStore, which pairs a service call with a filter over
 * the stored entities of the same kind and a key for each. Writes of issues, comments, list items
 * and history go to the service first and are stored locally only after that call returns.
 * CreateIssue and UpdateIssue both end in Save, which writes the issue and then gives each history
 * entry its id, issue, author and time. Both exports turn an issue into strings through Values,
 * whose order matches Columns.
 */
using System.Globalization;
using System.Text;
using LannoDor.Client;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.DownloadCacheEx;
using LannoDor.Core.Helpers;
using LannoDor.Core.Models;
using LannoDor.Database.Repositories;

namespace LannoDor.Core.Services
{
    /// <summary>
    /// Issues of a project with their comments and history, kept on the service (collections
    /// "issues", "issue-comments", "issue-history", "issue-types", "issue-categories",
    /// "issue-custom-fields") and in the local store, which answers while the service is out of
    /// reach. Every change of an issue is written to its history.
    /// </summary>
    public class IssueService
    {
        /// <summary>
        /// Collection names for issue types and categories, which GetLookups reads; SaveListItem
        /// and DeleteListItem also take a collection name.
        /// </summary>
        public const string TypesCollection = "issue-types";
        public const string CategoriesCollection = "issue-categories";

        /// <summary>
        /// Header row of the CSV and field labels of the PDF; each position must match the value at
        /// the same index in Values, because ExportPdf indexes both arrays together.
        /// </summary>
        private static readonly string[] Columns = { "Number", "Title", "Status", "Priority", "Type", "Category", "Assignee", "Due date", "Impact", "Document", "Description" };

        private readonly ApiClient _client;
        private readonly EntityRepository _repository;
        private readonly IAccountService _accountService;
        private readonly ILannoDorFileDownloadCache _downloadCache;
        private readonly PreferencesService _preferences;

        public IssueService(ApiClient client, EntityRepository repository, IAccountService accountService, ILannoDorFileDownloadCache downloadCache,
            PreferencesService preferences)
        {
            _client = client;
            _repository = repository;
            _accountService = accountService;
            _downloadCache = downloadCache;
            _preferences = preferences;
        }

        /// <summary>
        /// The filter picks the stored issues of this project, and each issue is keyed by its Id.
        /// </summary>
        public Task<List<Issue>> GetIssues(Guid projectId) =>
            _repository.FetchAndStore(() => _client.GetList<Issue>("issues", default, ("projectId", projectId)), i => i.ProjectId == projectId, i => i.Id);

        /// <summary>
        /// The issue as the service holds it; the stored copy while the service is out of reach.
        /// </summary>
        public Task<Issue> GetIssue(Guid issueId) =>
            _repository.FetchAndStore(() => _client.Get<Issue>($"api/issues/{issueId}"), issueId);

        public async Task<IssueLookups> GetLookups(Guid projectId)
        {
            // All four fetches are started before any is awaited, so they run at the same time;
            // each list is sorted by name once it arrives.
            var types = _repository.FetchAndStore(() => _client.GetList<IssueType>(TypesCollection, default, ("projectId", projectId)), t => t.ProjectId == projectId, t => t.Id);
            var categories = _repository.FetchAndStore(() => _client.GetList<IssueCategory>(CategoriesCollection, default, ("projectId", projectId)), c => c.ProjectId == projectId, c => c.Id);
            var fields = _repository.FetchAndStore(() => _client.GetList<IssueCustomField>("issue-custom-fields", default, ("projectId", projectId)), f => f.ProjectId == projectId, f => f.Id);
            // Assignees are built from every account on the service, named through NameOf; the
            // filter accepts every stored assignee because this list is not per project.
            var assignees = _repository.FetchAndStore(async () => (await _client.GetList<Account>("accounts", default)).Select(a => new IssueAssignee { Id = a.Id, Name = NameOf(a) }).ToList(), _ => true, a => a.Id);
            return new IssueLookups
            {
                Types = (await types).OrderBy(t => t.Name).ToList(),
                Categories = (await categories).OrderBy(c => c.Name).ToList(),
                CustomFields = (await fields).OrderBy(f => f.Name).ToList(),
                Assignees = (await assignees).OrderBy(a => a.Name).ToList()
            };
        }

        /// <summary>
        /// Comments come back oldest first; GetHistory below sorts history entries the same way.
        /// </summary>
        public async Task<List<IssueComment>> GetComments(Guid issueId) =>
            (await _repository.FetchAndStore(() => _client.GetList<IssueComment>("issue-comments", default, ("issueId", issueId)), c => c.IssueId == issueId, c => c.Id))
            .OrderBy(c => c.Date).ToList();

        public async Task<List<IssueHistoryEntry>> GetHistory(Guid issueId) =>
            (await _repository.FetchAndStore(() => _client.GetList<IssueHistoryEntry>("issue-history", default, ("issueId", issueId)), h => h.IssueId == issueId, h => h.Id))
            .OrderBy(h => h.Date).ToList();

        /// <summary>
        /// Saves a new issue under the project's next number, as new.
        /// </summary>
        public async Task<Issue> CreateIssue(Issue draft)
        {
            // The numbers are read from the service directly, not through the store, so creating
            // needs the service; a failed request throws before anything is saved.
            var numbers = (await _client.GetList<Issue>("issues", default, ("projectId", draft.ProjectId))).Select(i => i.Number);
            // Works on a copy, so the caller's draft is left as it was.
            var issue = draft.Copy();
            issue.Id = Guid.NewGuid();
            // The next number is the highest plus one; an empty project gives DefaultIfEmpty's 0,
            // so the first issue is 1, and numbers 1, 2 and 5 give 6.
            issue.Number = numbers.DefaultIfEmpty().Max() + 1;
            issue.Status = IssueStatus.New;
            issue.CreatedById = _accountService.Account?.Id;
            issue.CreatedAt = issue.UpdatedAt = DateTimeOffset.Now;
            // The creation is recorded as a status change to New, with no old value.
            await Save(issue, new IssueHistoryEntry { Event = IssueHistoryEvent.IssueStatusChangedToNew, Field = "status", NewValue = issue.Status.ToString() });
            return issue;
        }

        /// <summary>
        /// Saves the changes from before to after, each with a history entry naming the values as
        /// shown; nothing is written when nothing changed.
        /// </summary>
        public async Task<Issue> UpdateIssue(Issue before, Issue after, IssueLookups lookups)
        {
            var entries = new List<IssueHistoryEntry>();
            void Changed(string field, string oldValue, string newValue)
            {
                // A field is recorded only when its shown text differs; null against a value
                // counts as a change, two nulls do not.
                if (oldValue != newValue)
                    entries.Add(new IssueHistoryEntry { Field = field, OldValue = oldValue, NewValue = newValue });
            }

            Changed("title", before.Title, after.Title);
            Changed("description", before.Description, after.Description);
            Changed("priority", before.Priority.ToString(), after.Priority.ToString());
            Changed("impact", before.Impact.ToString(), after.Impact.ToString());
            // Type, category and assignee are compared by their names from lookups, so the history
            // shows names rather than ids.
            Changed("type", lookups.TypeName(before.TypeId), lookups.TypeName(after.TypeId));
            Changed("category", lookups.CategoryName(before.CategoryId), lookups.CategoryName(after.CategoryId));
            Changed("assignee", lookups.AssigneeName(before.AssigneeId), lookups.AssigneeName(after.AssigneeId));
            // Due dates are compared as the yyyy-MM-dd text from Day.
            Changed("due_date", Day(before.DueDate), Day(after.DueDate));
            Changed("location", before.Location?.DocumentName, after.Location?.DocumentName);
            // Each custom field in lookups is looked up by its id in both issues and recorded
            // under the field's name; a missing value reads as null.
            foreach (var field in lookups.CustomFields)
                Changed(field.Name, before.CustomFields.GetValueOrDefault(field.Id), after.CustomFields.GetValueOrDefault(field.Id));
            // Photos are compared by count: going from 2 photos to 3 records "2" -> "3".
            Changed("photos", before.PhotoIds.Count.ToString(), after.PhotoIds.Count.ToString());
            // Files are compared as their names joined by ", ", so a change of order also counts
            // as a change.
            Changed("files", string.Join(", ", before.Files.Select(f => f.Name)), string.Join(", ", after.Files.Select(f => f.Name)));
            // Only the status entry carries an Event, chosen by StatusEvent; the other entries
            // keep the default.
            if (before.Status != after.Status)
                entries.Add(new IssueHistoryEntry { Event = StatusEvent(after.Status), Field = "status", OldValue = before.Status.ToString(), NewValue = after.Status.ToString() });

            // With no change, after itself is returned, not a copy, and nothing is written.
            if (entries.Count == 0)
                return after;
            // The saved copy gets the new UpdatedAt, while after stays as the caller passed it.
            var issue = after.Copy();
            issue.UpdatedAt = DateTimeOffset.Now;
            await Save(issue, entries.ToArray());
            return issue;
        }

        public async Task<IssueComment> AddComment(Issue issue, string text, List<string> photoIds = null)
        {
            var account = _accountService.Account;
            // PhotoIds defaults to an empty list; author id and name are null when no account is
            // signed in.
            var comment = new IssueComment
            {
                Id = Guid.NewGuid(), IssueId = issue.Id, Text = text, PhotoIds = photoIds ?? new List<string>(),
                AuthorId = account?.Id, AuthorName = NameOf(account), Date = DateTimeOffset.Now
            };
            // The comment is stored locally only once the service call has returned.
            await _client.Put("issue-comments", comment.Id.ToString(), comment);
            _repository.Save(comment.Id, comment);
            return comment;
        }

        /// <summary>
        /// Stores content in the service's files; returns its id.
        /// </summary>
        public async Task<string> UploadFile(byte[] content)
        {
            // The "N" format gives 32 hex digits without hyphens, used as the file's id.
            var id = Guid.NewGuid().ToString("N");
            await _client.PutFile(id, content);
            return id;
        }

        /// <summary>
        /// The photos with their local copies; a photo that can't be fetched has no path.
        /// </summary>
        public async Task<List<IssuePhoto>> GetPhotos(IEnumerable<string> ids) =>
            (await Task.WhenAll(ids.Select(async id =>
            {
                // Each photo is fetched in its own task and its failure is caught here, so one
                // unfetchable photo yields an IssuePhoto without a path instead of failing the
                // list; Task.WhenAll keeps the order of ids.
                try
                {
                    return new IssuePhoto(id, await _downloadCache.GetOrDownloadFile(_client.FileUrl(id).AbsoluteUri));
                }
                catch (Exception e)
                {
                    e.LogException("Issue photo not fetched");
                    return new IssuePhoto(id, null);
                }
            }))).ToList();

        /// <summary>
        /// Writes any list item, such as a type or category, to the named collection and then to
        /// the local store under the given id.
        /// </summary>
        public async Task SaveListItem<T>(string collection, Guid id, T item)
        {
            await _client.Put(collection, id.ToString(), item);
            _repository.Save(id, item);
        }

        public async Task DeleteListItem<T>(string collection, Guid id)
        {
            // Deletes on the service first; the stored copy is removed only when that call
            // returns.
            await _client.Delete($"api/{collection}/{id}");
            _repository.Delete<T>(id);
        }

        /// <summary>
        /// The issues as a CSV table (UTF-8), one row each.
        /// </summary>
        public byte[] ExportCsv(IEnumerable<Issue> issues, IssueLookups lookups)
        {
            var csv = new StringBuilder();
            // The Columns header is put before the rows, one row per issue.
            foreach (var row in issues.Select(i => Values(i, lookups)).Prepend(Columns))
                csv.AppendLine(string.Join(",", row.Select(v => "\"" + (v ?? "").Replace("\"", "\"\"") + "\"")));
            // The UTF-8 byte order mark goes before the text, marking its encoding.
            return Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(csv.ToString())).ToArray();
        }

        /// <summary>
        /// The issues as a PDF report: each issue's fields, then its comments and history when asked.
        /// </summary>
        public async Task<byte[]> ExportPdf(IEnumerable<Issue> issues, IssueLookups lookups, bool includeComments, bool includeHistory)
        {
            var lines = new List<string>();
            // Issues are handled one after another; when comments or history are asked for, each
            // issue adds awaited fetches through GetComments and GetHistory.
            foreach (var issue in issues)
            {
                var values = Values(issue, lookups);
                lines.Add($"#{issue.Number} {issue.Title}");
                // Indexes 2 to 10, Status through Description, are listed, skipping Number and
                // Title already in the heading line; empty values are left out.
                lines.AddRange(Enumerable.Range(2, Columns.Length - 2).Where(c => !string.IsNullOrEmpty(values[c])).Select(c => $"    {Columns[c]}: {values[c]}"));
                if (includeComments)
                    lines.AddRange((await GetComments(issue.Id)).Select(c => $"    {_preferences.ShownTime(c.Date):g} {c.AuthorName}: {c.Text}"));
                if (includeHistory)
                    lines.AddRange((await GetHistory(issue.Id)).Select(h => $"    {_preferences.ShownTime(h.Date):g} {h.AuthorName}: {h.Field} {h.OldValue} -> {h.NewValue}"));
                // An empty line separates one issue from the next.
                lines.Add("");
            }
            return PdfTextWriter.Write(lines);
        }

        /// <summary>
        /// The order here must stay that of Columns.
        /// </summary>
        private static string[] Values(Issue i, IssueLookups l) =>
            new[]
            {
                i.Number.ToString(), i.Title, i.Status.ToString(), i.Priority.ToString(), l.TypeName(i.TypeId), l.CategoryName(i.CategoryId),
                l.AssigneeName(i.AssigneeId), Day(i.DueDate), i.Impact.ToString(), i.Location?.DocumentName, i.Description
            };

        /// <summary>
        /// Invariant culture keeps the year-month-day form whatever the user's culture; no date
        /// gives null.
        /// </summary>
        private static string Day(DateTime? date) => date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>
        /// First and last name are joined and trimmed; when both are empty the email is used, and
        /// no account gives null.
        /// </summary>
        private static string NameOf(Account account) =>
            account == null ? null : $"{account.FirstName} {account.LastName}".Trim() is { Length: > 0 } name ? name : account.Email;

        /// <summary>
        /// Any status other than Completed or Closed, New included, maps to the change-to-New
        /// event.
        /// </summary>
        private static IssueHistoryEvent StatusEvent(IssueStatus status) => status switch
        {
            IssueStatus.Completed => IssueHistoryEvent.IssueStatusChangedToCompleted,
            IssueStatus.Closed => IssueHistoryEvent.IssueStatusChangedToClosed,
            _ => IssueHistoryEvent.IssueStatusChangedToNew
        };

        private async Task Save(Issue issue, params IssueHistoryEntry[] entries)
        {
            // The issue is written before its history, on the service and then in the local store.
            await _client.Put("issues", issue.Id.ToString(), issue);
            _repository.Save(issue.Id, issue);
            var account = _accountService.Account;
            // Entries are filled in place and written one at a time, each with its own id and the
            // current time; the author is the signed-in account, or null when there is none.
            foreach (var entry in entries)
            {
                entry.Id = Guid.NewGuid();
                entry.IssueId = issue.Id;
                entry.AuthorId = account?.Id;
                entry.AuthorName = NameOf(account);
                entry.Date = DateTimeOffset.Now;
                await _client.Put("issue-history", entry.Id.ToString(), entry);
                _repository.Save(entry.Id, entry);
            }
        }
    }
}
