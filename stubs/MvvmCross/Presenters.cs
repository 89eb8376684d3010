// Stand-in for MvvmCross (not served here): the presenter contract, presentation attributes and the close hint.
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
    /// <summary>Shows view models and applies hints; a platform (or a test) supplies it.</summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> ChangePresentation(MvxPresentationHint hint);
        Task<bool> Close(IMvxViewModel toClose);
    }
}

namespace MvvmCross.Presenters.Attributes
{
    public abstract class MvxBasePresentationAttribute : Attribute
    {
        public Type ViewType { get; set; }
        public Type ViewModelType { get; set; }
    }
}

namespace MvvmCross.Presenters.Hints
{
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose) => ViewModelToClose = viewModelToClose;

        public IMvxViewModel ViewModelToClose { get; }
    }
}
