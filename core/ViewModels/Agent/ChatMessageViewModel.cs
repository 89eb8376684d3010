using LannoDor.Core.Models.Agent;

namespace LannoDor.Core.ViewModels.Agent
{
    /// <summary>
    /// One message of the assistant chat.
    /// </summary>
    public class ChatMessageViewModel
    {
        public string Id { get; set; }

        public ChatSender Sender { get; set; }
    }
}
