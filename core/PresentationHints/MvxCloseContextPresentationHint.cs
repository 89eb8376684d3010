using MvvmCross.ViewModels;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Closes every view of a popover context.
    /// </summary>
    public class MvxCloseContextPresentationHint : MvxPresentationHint
    {
        public string ContextToClose { get; set; }
    }
}
