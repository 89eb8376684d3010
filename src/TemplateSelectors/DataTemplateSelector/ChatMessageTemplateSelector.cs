/*
 * Picks the message bubble template by sender: user messages get UserMessageTemplate and every
 * other sender gets AgentMessageTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using LannoDor.Core.Models.Agent;
using LannoDor.Core.ViewModels.Agent;

namespace LannoDor.TemplateSelectors.DataTemplateSelector
{
    public class ChatMessageTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public DataTemplate UserMessageTemplate { get; set; }
        public DataTemplate AgentMessageTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ChatMessageViewModel message)
            {
                if (message.Sender == ChatSender.User)
                {
                    return UserMessageTemplate;
                };

                return AgentMessageTemplate;
            }

            // Items that are not a ChatMessageViewModel, null included, go to the base selector.
            return base.SelectTemplate(item, container);
        }
    }

}
