using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Messages
{
    /// <summary>
    /// Asks every open modal to close.
    /// </summary>
    public class CloseAllModals : MvxMessage
    {
        public CloseAllModals(object sender) : base(sender)
        {
        }
    }
}
