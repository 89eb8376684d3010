namespace LannoDor.Core.Services
{
    /// <summary>
    /// Handed to a popover view model that takes part in a workflow the caller awaits (see
    /// IHasAwaitableWorkflowService).
    /// </summary>
    public class AwaitableWorkflowService
    {
    }
}
