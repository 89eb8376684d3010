/*
 * Reads and edits the measure groups through AnnotationService, which holds the shared state: the
 * current group, the selected annotations and the edition mode. Picking a group normally makes it
 * the current group. While the service is in MeasureGroups mode, picking a group instead moves the
 * selected annotations to it and closes the popover. Closing in that mode also puts the service
 * back in Normal mode.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Annotations;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The document's measure groups with their colours and totals: choose the one new measures go
    /// to, add or delete one. While measures are moved to another group, picking a group moves them
    /// there.
    /// </summary>
    public class MeasureGroupsViewModel : BaseViewModel, IMvxViewModel<bool>
    {
        private readonly AnnotationService _service;
        private readonly IMvxNavigationService _navigationService;
        private string _newGroupName;

        public MeasureGroupsViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            _service = service;
            _navigationService = navigationService;
            SelectGroupCommand = new MvxAsyncCommand<MeasureGroupViewModel>(SelectGroup);
            AddGroupCommand = new MvxAsyncCommand(async () =>
            {
                // The new group takes the trimmed name and green, and becomes the current group at
                // once. Clearing the field afterwards goes through NewGroupName's setter, which
                // disables the add command again.
                service.CurrentMeasureGroup = await service.AddGroup(NewGroupName.Trim(), Color.Green, false);
                NewGroupName = null;
            }, () => !string.IsNullOrWhiteSpace(NewGroupName));
            // The default group cannot be deleted, and a null parameter also fails the pattern, so
            // the command stays disabled for both.
            DeleteGroupCommand = new MvxAsyncCommand<MeasureGroupViewModel>(service.DeleteGroup, g => g is { IsDefault: false });
            SelectColorCommand = new MvxAsyncCommand<MeasureGroupViewModel>(g => AnnotationPopovers.Show<SelectMeasureGroupColorViewModel, MeasureGroupViewModel>(g));
            CloseCommand = new MvxAsyncCommand(Close);
        }

        public ObservableList<MeasureGroupViewModel> Groups => _service.MeasureGroups;

        public bool IsMovingMeasures => _service.Mode == EditionMode.MeasureGroups;

        public string NewGroupName
        {
            get => _newGroupName;
            set
            {
                SetProperty(ref _newGroupName, value);
                // Without this the add button would not re-check, after each edit, whether the
                // name is blank.
                AddGroupCommand.RaiseCanExecuteChanged();
            }
        }

        public MvxAsyncCommand<MeasureGroupViewModel> SelectGroupCommand { get; }

        public MvxAsyncCommand AddGroupCommand { get; }

        public MvxAsyncCommand<MeasureGroupViewModel> DeleteGroupCommand { get; }

        public MvxAsyncCommand<MeasureGroupViewModel> SelectColorCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(bool parameter)
        {
        }

        private async Task SelectGroup(MeasureGroupViewModel group)
        {
            // In moving mode a tap picks where the measures go, so the current group stays as it
            // was.
            if (IsMovingMeasures)
            {
                _service.ChangeGroup(_service.SelectedAnnotations, group);
                await Close();
                return;
            }

            _service.CurrentMeasureGroup = group;
        }

        private Task Close()
        {
            if (IsMovingMeasures)
                _service.Mode = EditionMode.Normal;
            return _navigationService.Close(this);
        }
    }
}
