namespace LannoDor.Core.Models.Agent
{
    /// <summary>
    /// Who wrote a message of the assistant chat.
    /// </summary>
    public enum ChatSender
    {
        User,
        Agent
    }
}
