using MvvmCross.Plugin.Messenger;

namespace LannoDor.Core.Messages
{
    /// <summary>
    /// Asks the shown list to scroll to its bottom or, failing that, its top.
    /// </summary>
    public class ShouldScrollMessage : MvxMessage
    {
        public ShouldScrollMessage(object sender, bool shouldScrollToBottom, bool shouldScrollToTop = false) : base(sender)
        {
            ShouldScrollToBottom = shouldScrollToBottom;
            ShouldScrollToTop = shouldScrollToTop;
        }

        public bool ShouldScrollToBottom { get; }

        public bool ShouldScrollToTop { get; }
    }
}
