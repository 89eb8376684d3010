/*
 * Sent through the MvvmCross messenger with the affected hyperlink and a Deleted flag that tells a
 * removal apart from a save.
 */
using MvvmCross.Plugin.Messenger;
using LannoDor.Client.Entities;

namespace LannoDor.Core.Messages
{
    /// <summary>
    /// A hyperlink was saved, or deleted.
    /// </summary>
    public class HyperlinkChangedMessage : MvxMessage
    {
        public HyperlinkChangedMessage(object sender, Hyperlink hyperlink, bool deleted) : base(sender)
        {
            Hyperlink = hyperlink;
            Deleted = deleted;
        }

        public Hyperlink Hyperlink { get; }

        public bool Deleted { get; }
    }
}
