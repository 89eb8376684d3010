namespace LannoDor.Core.Models.Agent
{
    /// <summary>
    /// A thumbs up or down given to one answer of the assistant.
    /// </summary>
    public class FeedbackParams
    {
        public string MessageId { get; set; }

        public bool IsPositive { get; set; }
    }
}
