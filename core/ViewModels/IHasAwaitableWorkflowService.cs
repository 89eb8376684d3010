namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// A popover view model that gets the workflow service of the hint that opened it.
    /// </summary>
    public interface IHasAwaitableWorkflowService<T>
    {
        T AwaitableWorkflowService { get; set; }
    }
}
