using MvvmCross.ViewModels;

namespace LannoDor.Core.PresentationHints
{
    /// <summary>
    /// Closes every open modal.
    /// </summary>
    public class CloseAllModalPresentationHint : MvxPresentationHint
    {
    }
}
