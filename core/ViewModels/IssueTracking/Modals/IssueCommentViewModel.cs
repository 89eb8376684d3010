/*
 * Shows the issue's comments and posts new ones. Initialize loads the list for Detail.Issue, which
 * the base Prepare has set by then. SendCommand posts the trimmed text, empties the box and reruns
 * Initialize, so the fetched list includes the new comment.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// The comments of the issue, oldest first, and a new one to send.
    /// </summary>
    public class IssueCommentViewModel : IssueModalViewModel
    {
        private readonly IssueService _issueService;
        private string _text;

        public IssueCommentViewModel(IMvxNavigationService navigationService, IssueService issueService) : base(navigationService)
        {
            _issueService = issueService;
            SendCommand = new MvxAsyncCommand(async () =>
            {
                // Whitespace-only text returns early, which is the same test behind CanSend, so a
                // button bound to it agrees with the command.
                if (string.IsNullOrWhiteSpace(Text))
                    return;
                await _issueService.AddComment(Detail.Issue, Text.Trim());
                Text = null;
                await Initialize();
            });
        }

        public IReadOnlyList<IssueComment> Comments { get; private set; } = new List<IssueComment>();

        public string Text
        {
            get => _text;
            set
            {
                SetProperty(ref _text, value);
                // CanSend is derived from Text, so each set of Text announces CanSend's change by
                // hand.
                RaisePropertyChanged(nameof(CanSend));
            }
        }

        /// <summary>
        /// There is a comment to send.
        /// </summary>
        public bool CanSend => !string.IsNullOrWhiteSpace(Text);

        public MvxAsyncCommand SendCommand { get; }

        public override async Task Initialize()
        {
            Comments = await _issueService.GetComments(Detail.Issue.Id);
            await RaisePropertyChanged(nameof(Comments));
        }
    }
}
