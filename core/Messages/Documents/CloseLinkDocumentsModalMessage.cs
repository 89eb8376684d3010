using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Messages.Documents
{
    /// <summary>
    /// Closes every level of the link-documents modal.
    /// </summary>
    public class CloseLinkDocumentsModalMessage : MvxMessage
    {
        public CloseLinkDocumentsModalMessage(object sender) : base(sender)
        {
        }
    }
}
