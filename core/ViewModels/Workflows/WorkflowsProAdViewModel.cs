namespace LannoDor.Core.ViewModels.Workflows
{
    /// <summary>
    /// Shown instead of the workflows on a plan without them.
    /// </summary>
    public class WorkflowsProAdViewModel : BaseViewModel
    {
    }
}
