/*
 * Edits one issue, new or saved. Prepare decides which it is by the id: an empty id leaves _saved
 * null. Initialize reloads a saved issue from IssueService and reads the project's lookups and the
 * issue's photos. Each field modal then gets this view model and can change the issue through
 * Apply, which for a saved issue sends the change straight to UpdateIssue and keeps what the
 * service returns as the new _saved. Save and CloseCommand both close with _saved as the result,
 * so the caller gets null only when the issue was never stored.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Models;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.IssueTracking.Modals;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking
{
    /// <summary>
    /// An issue to create or a saved one. Each field is edited in its modal through Apply: the
    /// change of a saved issue is saved at once, with its history; a new issue is saved by Save.
    /// The result is the issue as saved, null when it never was.
    /// </summary>
    public class IssueDetailViewModel : BaseViewModel, IMvxViewModel<Issue, Issue>
    {
        private readonly IssueService _issueService;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// The issue as the service last returned it, null while the issue is new; IsNew, the close
        /// result and the stored side of every UpdateIssue call rest on it.
        /// </summary>
        private Issue _saved;
        private string _errorMessage;

        public IssueDetailViewModel(IssueService issueService, IMvxNavigationService navigationService)
        {
            _issueService = issueService;
            _navigationService = navigationService;

            SaveCommand = new MvxAsyncCommand(Save);
            // Closing without Save still returns an issue when it was opened saved or an Apply
            // stored a change; IssuesViewModel reloads its list on any non-null result.
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this, _saved));
            // Each Modal command opens its view model with this instance as the parameter, so the
            // modal can read Issue and Lookups and call Apply.
            SelectTypeCommand = Modal<IssueSelectTypeModalViewModel>();
            SelectCategoryCommand = Modal<IssueSelectCategoryModalViewModel>();
            SelectPriorityCommand = Modal<IssueSelectPriorityViewModel>();
            SelectImpactCommand = Modal<IssueSelectImpactViewModel>();
            SelectAssigneeCommand = Modal<IssueSelectAssigneeViewModel>();
            SelectDueDateCommand = Modal<IssueSelectDueDateViewModel>();
            SelectLocationCommand = Modal<IssueSelectLocationModalViewModel>();
            ShowLocationCommand = Modal<IssueDocumentPreviewViewModel>();
            SelectPhotosCommand = Modal<IssueSelectPhotoViewModel>();
            SelectFilesCommand = Modal<IssueSelectFileViewModel>();
            CommentsCommand = Modal<IssueCommentViewModel>();
            HistoryCommand = Modal<IssueHistoryViewModel>();
            CompleteCommand = Modal<IssueCompleteViewModel>();
            CloseIssueCommand = Modal<IssueCloseViewModel>();
            SelectCustomFieldCommand = new MvxAsyncCommand<IssueCustomField>(field =>
            {
                // Set before navigating, because the custom-field modal gets only this view model
                // and reads from it which field to edit.
                EditedCustomField = field;
                return _navigationService.Navigate<IssueSelectCustomFieldModalViewModel, IssueDetailViewModel>(this);
            });
        }

        public Issue Issue { get; private set; }

        public IssueLookups Lookups { get; private set; } = new();

        public IReadOnlyList<IssuePhoto> Photos { get; private set; } = new List<IssuePhoto>();

        /// <summary>
        /// The custom field whose modal is open.
        /// </summary>
        public IssueCustomField EditedCustomField { get; private set; }

        public bool IsNew => _saved == null;

        public bool IsSaved => !IsNew;

        /// <summary>
        /// Completing is offered only for a saved issue that is still New; closing is offered for
        /// any saved issue not yet Closed.
        /// </summary>
        public bool CanComplete => !IsNew && Issue.Status == IssueStatus.New;

        public bool CanClose => !IsNew && Issue.Status != IssueStatus.Closed;

        public string Title
        {
            get => Issue.Title;
            // Typed text goes into Issue only, not to the service; a saved issue stores it with
            // Save or with the next Apply, since Apply starts from a copy of Issue.
            set
            {
                Issue.Title = value;
                RaisePropertyChanged();
            }
        }

        public string Description
        {
            get => Issue.Description;
            set
            {
                Issue.Description = value;
                RaisePropertyChanged();
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public string TypeName => Lookups.TypeName(Issue.TypeId);
        public string CategoryName => Lookups.CategoryName(Issue.CategoryId);
        public string AssigneeName => Lookups.AssigneeName(Issue.AssigneeId);

        /// <summary>
        /// Pairs every custom field of the project with the issue's value for it, or the default
        /// when the issue has none; a new list is built on each read.
        /// </summary>
        public IEnumerable<KeyValuePair<IssueCustomField, string>> CustomFields =>
            Lookups.CustomFields.Select(f => new KeyValuePair<IssueCustomField, string>(f, Issue.CustomFields.GetValueOrDefault(f.Id))).ToList();

        public MvxAsyncCommand SaveCommand { get; }
        public MvxAsyncCommand CloseCommand { get; }
        public MvxAsyncCommand SelectTypeCommand { get; }
        public MvxAsyncCommand SelectCategoryCommand { get; }
        public MvxAsyncCommand SelectPriorityCommand { get; }
        public MvxAsyncCommand SelectImpactCommand { get; }
        public MvxAsyncCommand SelectAssigneeCommand { get; }
        public MvxAsyncCommand SelectDueDateCommand { get; }
        public MvxAsyncCommand SelectLocationCommand { get; }
        public MvxAsyncCommand ShowLocationCommand { get; }
        public MvxAsyncCommand SelectPhotosCommand { get; }
        public MvxAsyncCommand SelectFilesCommand { get; }
        public MvxAsyncCommand<IssueCustomField> SelectCustomFieldCommand { get; }
        public MvxAsyncCommand CommentsCommand { get; }
        public MvxAsyncCommand HistoryCommand { get; }
        public MvxAsyncCommand CompleteCommand { get; }
        public MvxAsyncCommand CloseIssueCommand { get; }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        /// <summary>
        /// A new issue has an empty id and the project's id.
        /// </summary>
        public void Prepare(Issue issue)
        {
            // Issue and _saved each come from their own Copy call, so edits made on Issue leave
            // _saved as the stored state to pass to UpdateIssue.
            Issue = issue.Copy();
            _saved = issue.Id == Guid.Empty ? null : issue.Copy();
        }

        /// <summary>
        /// A saved issue is edited as the service holds it, not as the list read it.
        /// </summary>
        public override async Task Initialize()
        {
            if (!IsNew)
            {
                // A saved issue is read again from the service and editing starts from that, not
                // from what the caller passed.
                _saved = await _issueService.GetIssue(Issue.Id);
                Issue = _saved.Copy();
            }

            // Lookups and photos are read after the reload, because the reloaded issue supplies
            // the project id and the photo ids.
            Lookups = await _issueService.GetLookups(Issue.ProjectId);
            Photos = await _issueService.GetPhotos(Issue.PhotoIds);
            await RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Changes the issue; a saved issue is saved at once (keeping its saved title when the
        /// title being typed is empty).
        /// </summary>
        public async Task Apply(Action<Issue> change)
        {
            // The change runs on a copy, so if UpdateIssue throws, Issue and _saved stay as they
            // were.
            var changed = Issue.Copy();
            change(changed);
            if (!IsNew)
            {
                // A title cleared while typing would otherwise be stored blank; e.g. saved title
                // "Leak", the title field emptied, then a due date picked: the update carries
                // "Leak", and Issue takes it back from the result.
                if (string.IsNullOrWhiteSpace(changed.Title))
                    changed.Title = _saved.Title;
                changed = await _issueService.UpdateIssue(_saved, changed, Lookups);
                _saved = changed.Copy();
            }

            // Photos are read again only when the photo ids differ, compared in order.
            if (!changed.PhotoIds.SequenceEqual(Issue.PhotoIds))
                Photos = await _issueService.GetPhotos(changed.PhotoIds);
            Issue = changed;
            await RaiseAllPropertiesChanged();
        }

        private async Task Save()
        {
            // Only Save checks the title; a new issue is not created without one, and ErrorMessage
            // says why.
            if (string.IsNullOrWhiteSpace(Issue.Title))
            {
                ErrorMessage = Strings.issue_title_required;
                return;
            }

            ErrorMessage = null;
            // A saved issue is updated against _saved as in Apply; _saved is set before closing so
            // the result is the issue as stored.
            Issue = IsNew ? await _issueService.CreateIssue(Issue) : await _issueService.UpdateIssue(_saved, Issue, Lookups);
            _saved = Issue.Copy();
            await _navigationService.Close(this, _saved);
        }

        /// <summary>
        /// The constraint limits the type argument to view models that take this view model as
        /// their parameter.
        /// </summary>
        private MvxAsyncCommand Modal<TViewModel>() where TViewModel : IMvxViewModel<IssueDetailViewModel> =>
            new(() => _navigationService.Navigate<TViewModel, IssueDetailViewModel>(this));

        /// <summary>
        /// The document the issue is placed on; null without a location.
        /// </summary>
        public string LocationName => Issue.Location?.DocumentName;
    }
}
