namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The value chosen in a suggestion input: a suggestion (its id) or typed text (a new id).
    /// </summary>
    public class NewItemFromSuggestionViewModel : ISuggestion
    {
        public Guid Id { get; set; }

        public string Text { get; set; }

        public DateTimeOffset LastUsedDate { get; set; }
    }
}
