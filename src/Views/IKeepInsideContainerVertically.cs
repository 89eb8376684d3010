namespace LannoDor.Views
{
    public interface IKeepInsideContainerVertically
    {
        /// <summary>
        /// True moves the popover up so it ends inside the container.
        /// </summary>
        bool KeepInsideContainerVertically { get; }
    }
}
