/*
 * Pairs a stamp with its image URL for list binding, and exposes the stamp's name directly.
 */
using LannoDor.Client.Entities.Annotations;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    public record StampItem(Stamp Stamp, string ImageUrl)
    {
        public string Name => Stamp.Name;
    }
}
