using MvvmCross.ViewModels;
using LannoDor.Client.Entities;

namespace LannoDor.Core.ViewModels.Browse
{
    /// <summary>
    /// A project's documents screen, opened from the home screen with the project.
    /// </summary>
    public class FolderViewModel : BaseViewModel, IMvxViewModel<Project>
    {
        public Project Project { get; private set; }

        public void Prepare(Project project) => Project = project;
    }
}
