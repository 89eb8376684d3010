/*
 * Offers export of the issues in the request it is prepared with. CSV export builds the table
 * through the issue service, writes it to a file named issues.csv through the file manager, and
 * closes. PDF export instead opens a popover, anchored at the tapped view, that takes the same
 * request.
 */
using LannoDor.Core.Models;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.Extensions;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// Exports the listed issues as a CSV table, or as a PDF report chosen in a popover.
    /// </summary>
    public class IssuesExportViewModel : BaseViewModel, IMvxViewModel<IssueExportRequest>
    {
        public IssuesExportViewModel(IssueService issueService, IFileManager fileManager, IMvxNavigationService navigationService)
        {
            ExportCsvCommand = new MvxAsyncCommand(async () =>
            {
                var csv = issueService.ExportCsv(Request.Issues, Request.Lookups);
                // AsTask turns the ValueTask of the memory-based WriteAsync into the Task that the
                // callback returns.
                await fileManager.DownloadFileTo("issues.csv", stream => stream.WriteAsync(csv).AsTask());
                await navigationService.Close(this);
            });
            ExportPdfCommand = new MvxAsyncCommand<object>(view =>
                navigationService.ShowPopover<IssuesSelectPdfExportViewModel, IssueExportRequest>(Request, view, this));
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public IssueExportRequest Request { get; private set; }

        /// <summary>
        /// Reads the request, so it has a value only after Prepare has set Request.
        /// </summary>
        public int Count => Request.Issues.Count;

        public MvxAsyncCommand ExportCsvCommand { get; }
        public MvxAsyncCommand<object> ExportPdfCommand { get; }
        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(IssueExportRequest request) => Request = request;
    }
}
