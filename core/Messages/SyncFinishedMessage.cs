using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Messages
{
    /// <summary>
    /// A sync has written what it pulled into the local store.
    /// </summary>
    public class SyncFinishedMessage : MvxMessage
    {
        public SyncFinishedMessage(object sender) : base(sender)
        {
        }
    }
}
