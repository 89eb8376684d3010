using MvvmCross.Plugin.Messenger;

namespace LannoDor.PlatformIntegrations
{
    /// <summary>
    /// Closes the context menus of the selected markups (the multi-selection menu takes over).
    /// </summary>
    public class CloseContextMenuMessage : MvxMessage
    {
        public CloseContextMenuMessage(object sender) : base(sender)
        {
        }
    }
}
