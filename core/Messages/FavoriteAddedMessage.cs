using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Messages
{
    /// <summary>
    /// A favourite was added and saved.
    /// </summary>
    public class FavoriteAddedMessage : MvxMessage
    {
        public FavoriteAddedMessage(object sender) : base(sender)
        {
        }
    }
}
