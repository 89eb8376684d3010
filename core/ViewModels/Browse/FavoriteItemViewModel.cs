using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// A favourite in the browser's list, grouped by its owner.
    /// </summary>
    public class FavoriteItemViewModel : SelectableDownloadableItemViewModel
    {
        public FavoriteItemViewModel(Favorite favorite, string accountId)
        {
            Favorite = favorite;
            IsMine = favorite.OwnerId == accountId;
        }

        public Favorite Favorite { get; }

        public string OwnerId => Favorite.OwnerId;

        /// <summary>
        /// Only the owner removes or shares a favourite.
        /// </summary>
        public bool IsMine { get; }

        public FavoritePermission Permission => Favorite.Permission;

        public override Guid Id => Favorite.Id;

        public override Guid ProjectId => Favorite.ProjectId;

        public override string Name => Favorite.Name;

        public override ItemType ItemType => ItemType.Favorite;
    }
}
