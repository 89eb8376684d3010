/*
 * Lists the AnnotationService's stamps with their image URLs. On a pick it stores the stamp as
 * current and switches the tool to Stamp, then closes. The manage option closes this popover and
 * opens StampListViewModel in its place.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The project's stamps; picking one puts it where the next drag on the page goes.
    /// </summary>
    public class SelectStampViewModel : BaseViewModel
    {
        public SelectStampViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            Service = service;
            SelectStampCommand = new MvxAsyncCommand<Stamp>(async stamp =>
            {
                service.CurrentStamp = stamp;
                service.SelectTool(AnnotationType.Stamp);
                await navigationService.Close(this);
            });
            ManageStampsCommand = new MvxAsyncCommand(async () =>
            {
                await navigationService.Close(this);
                await navigationService.Navigate<StampListViewModel>();
            });
        }

        protected AnnotationService Service { get; }

        /// <summary>
        /// Each read builds fresh StampItem records from the service's current list, so a later
        /// read reflects stamps that were added or deleted.
        /// </summary>
        public IEnumerable<StampItem> Stamps => Service.Stamps.Select(s => new StampItem(s, Service.GetStampUrl(s)));

        public MvxAsyncCommand<Stamp> SelectStampCommand { get; }

        public MvxAsyncCommand ManageStampsCommand { get; }
    }
}
