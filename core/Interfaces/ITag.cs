namespace LannoDor.Core.Interfaces
{
    /// <summary>
    /// A tag of a tag input.
    /// </summary>
    public interface ITag
    {
        string Text { get; }
    }
}
