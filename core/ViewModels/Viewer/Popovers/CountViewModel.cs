/*
 * Drives counting on the page through AnnotationService, reading and setting its count groups,
 * current group and pause flag directly. FinishCommand clears the count tool and closes the
 * popover. New groups are blue and become the current group.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Annotations;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// Counting: each tap on the page adds one to the chosen count group, until paused or done.
    /// </summary>
    public class CountViewModel : BaseViewModel
    {
        private readonly AnnotationService _service;
        private string _newGroupName;

        public CountViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            _service = service;
            // The count tool is selected in the constructor, so it is active as soon as the view
            // model is created, before it is shown.
            service.SelectTool(AnnotationType.Count);
            SelectGroupCommand = new MvxCommand<MeasureGroupViewModel>(g => service.CurrentCountGroup = g);
            PauseCommand = new MvxCommand(() =>
            {
                // IsPaused only reads the service, so its change is raised by hand after the
                // toggle.
                service.IsCountPaused = !service.IsCountPaused;
                RaisePropertyChanged(nameof(IsPaused));
            });
            FinishCommand = new MvxAsyncCommand(async () =>
            {
                // The only place here that clears the tool; nothing else in this view model undoes
                // the selection made in the constructor.
                service.ClearTool();
                await navigationService.Close(this);
            });
            AddGroupCommand = new MvxAsyncCommand(async () =>
            {
                // The name is trimmed, and clearing NewGroupName afterwards disables
                // AddGroupCommand again.
                service.CurrentCountGroup = await service.AddGroup(NewGroupName.Trim(), Color.Blue, true);
                NewGroupName = null;
            }, () => !string.IsNullOrWhiteSpace(NewGroupName));
            SelectColorCommand = new MvxAsyncCommand<MeasureGroupViewModel>(g => AnnotationPopovers.Show<SelectCountColorViewModel, MeasureGroupViewModel>(g));
        }

        public ObservableList<MeasureGroupViewModel> Groups => _service.CountGroups;

        public bool IsPaused => _service.IsCountPaused;

        public string NewGroupName
        {
            get => _newGroupName;
            set
            {
                SetProperty(ref _newGroupName, value);
                AddGroupCommand.RaiseCanExecuteChanged();
            }
        }

        public MvxCommand<MeasureGroupViewModel> SelectGroupCommand { get; }

        public MvxCommand PauseCommand { get; }

        public MvxAsyncCommand FinishCommand { get; }

        public MvxAsyncCommand AddGroupCommand { get; }

        public MvxAsyncCommand<MeasureGroupViewModel> SelectColorCommand { get; }
    }
}
