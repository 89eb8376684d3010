/*
 * A popover for one category row of the types-and-categories list. Prepare receives that list view
 * model, and Value holds the category the menu was opened on. Renaming only starts the edit in the
 * list, whose next save stores the new name, while deleting removes the category through the list
 * before the menu closes.
 */
using LannoDor.Client.Entities.IssueTracking;
using LannoDor.Core.ViewModels.IssueTracking.Modals;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.IssueTracking
{
    /// <summary>
    /// The menu of a category in the list of types and categories: rename or delete it. Value is
    /// the category it was opened on.
    /// </summary>
    public class IssuesCategoryContextMenuViewModel : BaseViewModel, IMvxViewModel<EditIssueListModalViewModel>, IContextMenuData<IssueCategory>
    {
        private readonly IMvxNavigationService _navigationService;
        private EditIssueListModalViewModel _list;
        private IssueCategory _value;

        public IssuesCategoryContextMenuViewModel(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
            RenameCommand = new MvxAsyncCommand(async () =>
            {
                _list.BeginRename(Value);
                await _navigationService.Close(this);
            });
            DeleteCommand = new MvxAsyncCommand(async () =>
            {
                // The menu closes only after the delete has finished.
                await _list.DeleteCategory(Value);
                await _navigationService.Close(this);
            });
        }

        public IssueCategory Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }

        public MvxAsyncCommand RenameCommand { get; }

        public MvxAsyncCommand DeleteCommand { get; }

        public void Prepare(EditIssueListModalViewModel list) => _list = list;
    }
}
