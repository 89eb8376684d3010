using LannoDor.Client.Entities;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Core.ViewModels.Favorites
{
    /// <summary>
    /// A user a favourite can be shared with; Selected when it is.
    /// </summary>
    public class SelectableUserViewModel : SelectableItemViewModel
    {
        public SelectableUserViewModel(Account account, bool selected)
        {
            Account = account;
            Selected = selected;
        }

        public Account Account { get; }

        public string Name => $"{Account.FirstName} {Account.LastName}".Trim() is { Length: > 0 } name ? name : Account.Email;
    }
}
