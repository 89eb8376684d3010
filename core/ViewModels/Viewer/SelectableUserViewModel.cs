/*
 * Wraps an account as a list row with a tick box that raises change notifications. The row shows
 * the trimmed full name or, when both name parts are blank, the email.
 */
using LannoDor.Client.Entities;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer
{
    public class SelectableUserViewModel : MvxNotifyPropertyChanged
    {
        private bool _isSelected;

        public SelectableUserViewModel(Account account, bool isSelected)
        {
            Account = account;
            _isSelected = isSelected;
        }

        public Account Account { get; }

        public string Name => $"{Account.FirstName} {Account.LastName}".Trim() is { Length: > 0 } name ? name : Account.Email;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
