namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// A value offered while typing.
    /// </summary>
    public interface ISuggestion
    {
        Guid Id { get; }

        string Text { get; }
    }
}
