/*
 * Manages the files attached to the issue. Adding reads each file picked on the device, uploads
 * it, and records its new file id and name; the whole batch then goes to the detail in one Apply.
 * Removing matches files by file id.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// The files attached to the issue: files picked on the device are uploaded and attached.
    /// </summary>
    public class IssueSelectFileViewModel : IssueModalViewModel
    {
        public IssueSelectFileViewModel(IMvxNavigationService navigationService, IssueService issueService, IFileManager fileManager) : base(navigationService)
        {
            AddFilesCommand = new MvxAsyncCommand(async () =>
            {
                var added = new List<IssueFile>();
                // Files are uploaded one after another, and a null pick result counts as no files,
                // which leaves an empty batch.
                foreach (var file in await fileManager.SelectFiles() ?? Array.Empty<Services.Entities.SelectFileResult>())
                    added.Add(new IssueFile { FileId = await issueService.UploadFile(await File.ReadAllBytesAsync(file.FullPath)), Name = file.Filename });
                await Detail.Apply(issue => issue.Files.AddRange(added));
                // Files reads straight from the issue, so its change is announced by hand for the
                // list to refresh.
                await RaisePropertyChanged(nameof(Files));
            });
            RemoveFileCommand = new MvxAsyncCommand<IssueFile>(async file =>
            {
                await Detail.Apply(issue => issue.Files.RemoveAll(f => f.FileId == file.FileId));
                await RaisePropertyChanged(nameof(Files));
            });
        }

        public IReadOnlyList<IssueFile> Files => Detail.Issue.Files;

        public MvxAsyncCommand AddFilesCommand { get; }

        public MvxAsyncCommand<IssueFile> RemoveFileCommand { get; }
    }
}
