using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Messages
{
    /// <summary>
    /// Asks every open popup to close.
    /// </summary>
    public class CloseAllPopups : MvxMessage
    {
        public CloseAllPopups(object sender) : base(sender)
        {
        }
    }
}
