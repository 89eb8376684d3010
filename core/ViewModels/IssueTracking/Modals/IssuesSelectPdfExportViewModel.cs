/*
 * Builds the PDF report once the user has chosen what it holds. ExportCommand asks the issue
 * service for the report with the two include flags, writes it to issues.pdf through the file
 * manager, and closes the popover.
 */
using LannoDor.Core.Models;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking.Modals
{
    /// <summary>
    /// What the PDF report of the issues holds; the report is saved where the user chooses.
    /// </summary>
    public class IssuesSelectPdfExportViewModel : BaseViewModel, IMvxViewModel<IssueExportRequest>
    {
        public IssuesSelectPdfExportViewModel(IssueService issueService, IFileManager fileManager, IMvxNavigationService navigationService)
        {
            ExportCommand = new MvxAsyncCommand(async () =>
            {
                var pdf = await issueService.ExportPdf(Request.Issues, Request.Lookups, IncludeComments, IncludeHistory);
                await fileManager.DownloadFileTo("issues.pdf", stream => stream.WriteAsync(pdf).AsTask());
                await navigationService.Close(this);
            });
        }

        public IssueExportRequest Request { get; private set; }

        /// <summary>
        /// Comments are included by default and history is not. These flags raise no change
        /// notification, so the view sets them but cannot listen to them.
        /// </summary>
        public bool IncludeComments { get; set; } = true;

        public bool IncludeHistory { get; set; }

        public MvxAsyncCommand ExportCommand { get; }

        public void Prepare(IssueExportRequest request) => Request = request;
    }
}
