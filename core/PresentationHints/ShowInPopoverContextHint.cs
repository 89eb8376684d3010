using MvvmCross.ViewModels;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Shows the request in a popover context, over the view below it in that context.
    /// </summary>
    public class ShowInPopoverContextHint : MvxPresentationHint
    {
        public MvxViewModelRequest MvxViewModelRequest { get; set; }

        public string Context { get; set; }
    }
}
