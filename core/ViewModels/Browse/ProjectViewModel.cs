using MvvmCross.ViewModels;
using LannoDor.Client.Entities;
using LannoDor.Core.Interfaces;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// The open project, at the start of the browser's path, with the state of its sync.
    /// </summary>
    public class ProjectViewModel : MvxNotifyPropertyChanged
    {
        private SyncState _syncState;

        public ProjectViewModel(Project project) => Project = project;

        public Project Project { get; }

        public string Name => Project.Name;

        public SyncState SyncState
        {
            get => _syncState;
            set => SetProperty(ref _syncState, value);
        }
    }
}
