using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Workflows
{
    /// <summary>
    /// Shown instead of the workflows on a plan without them.
    /// </summary>
    public class WorkflowsProAdViewModel : BaseViewModel
    {
        public WorkflowsProAdViewModel(IMvxNavigationService navigation)
        {
            CloseCommand = new MvxAsyncCommand(() => navigation.Close(this));
        }

        public MvxAsyncCommand CloseCommand { get; }
    }
}
