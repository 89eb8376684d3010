using MvvmCross.ViewModels;
using LannoDor.Core.Services;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Shows the request as a popover placed next to OriginatingView (a view), in an optional context.
    /// </summary>
    public class ShowPopoverViewModelHint : MvxPresentationHint
    {
        public MvxViewModelRequest MvxViewModelRequest { get; set; }

        public string Context { get; set; }

        public IMvxViewModel CallingViewModel { get; set; }

        public object OriginatingView { get; set; }

        public AwaitableWorkflowService AwaitableWorkflowService { get; set; }
    }
}
