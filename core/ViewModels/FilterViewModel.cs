/*
 * Edits the filter of the folder view it is prepared with. Text and OfflineOnly read and write
 * that folder's FilterText and OfflineOnly directly, so the folder sees each change at once and
 * nothing needs to be applied on close. Prepare must run before either property is read, since
 * both dereference the folder.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Core.ViewModels.Browse;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The browser's filter popover: by name, and what is available offline.
    /// </summary>
    public class FilterViewModel : BaseViewModel, IMvxViewModel<FolderViewModel>
    {
        private FolderViewModel _folder;

        public FilterViewModel(IMvxNavigationService navigationService)
        {
            // Clearing goes through the setters, so both values are written to the folder and each
            // raises its change.
            ClearCommand = new MvxCommand(() =>
            {
                Text = null;
                OfflineOnly = false;
            });
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public string Text
        {
            get => _folder.FilterText;
            set
            {
                _folder.FilterText = value;
                RaisePropertyChanged();
            }
        }

        public bool OfflineOnly
        {
            get => _folder.OfflineOnly;
            set
            {
                _folder.OfflineOnly = value;
                RaisePropertyChanged();
            }
        }

        public MvxCommand ClearCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(FolderViewModel folder) => _folder = folder;
    }
}
