namespace LannoDor.Core.PlatformIntegrations
{
    /// <summary>
    /// Context menu of the current view.
    /// </summary>
    public interface IContextMenuService
    {
        void SetContext(object view);

        void Show(object data = null);

        void Close();
    }
}
