using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// A favourite listed while only what is available offline is shown: its folder or
    /// document is.
    /// </summary>
    public class OfflineFavoriteItemViewModel : FavoriteItemViewModel
    {
        public OfflineFavoriteItemViewModel(Favorite favorite, string accountId) : base(favorite, accountId)
        {
        }
    }
}
