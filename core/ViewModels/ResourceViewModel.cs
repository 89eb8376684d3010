using LannoDor.Core.Interfaces;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// A tag added in a tag input, from a suggestion (its id) or typed (a new id).
    /// </summary>
    public class ResourceViewModel : ITag
    {
        public Guid Id { get; set; }

        public string Text { get; set; }
    }
}
