using MvvmCross.ViewModels;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Closes the secondary window (the web portal).
    /// </summary>
    public class CloseSecondaryWindowPresentationHint : MvxPresentationHint
    {
    }
}
