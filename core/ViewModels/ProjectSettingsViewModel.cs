/*
 * Edits one project's name. Prepare keeps the project and seeds Name from it. Save checks the
 * name, fetches the project's full document from the service, changes only its name and puts it
 * back. It then stores the service's reply in the local repository and closes the screen. If the
 * service can't be reached, the screen stays open with an error message and the local store is
 * left unchanged.
 */
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using LannoDor.Client;
using LannoDor.Client.Api.Http;
using LannoDor.Client.Entities;
using LannoDor.Database.Repositories;
using Newtonsoft.Json.Linq;

namespace LannoDor.Core.ViewModels
{
    /// <summary>
    /// The settings of the project given as parameter: its name, saved to the service, then to
    /// the local store.
    /// </summary>
    public class ProjectSettingsViewModel : BaseViewModel, IMvxViewModel<Project>
    {
        private readonly ApiClient _client;
        private readonly EntityRepository _repository;
        private readonly IMvxNavigationService _navigationService;
        private Project _project;
        private string _name;
        private string _errorMessage;

        public ProjectSettingsViewModel(ApiClient client, EntityRepository repository, IMvxNavigationService navigationService)
        {
            _client = client;
            _repository = repository;
            _navigationService = navigationService;
            SaveCommand = new MvxAsyncCommand(Save);
            CloseCommand = new MvxAsyncCommand(() => _navigationService.Close(this));
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            private set => SetProperty(ref _errorMessage, value);
        }

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(Project project)
        {
            _project = project;
            // Prepare fills the field directly, so no change notification is raised for this first
            // value.
            _name = project.Name;
        }

        private async Task Save()
        {
            // A name of only spaces counts as missing. Any other name is trimmed before sending,
            // so "  Site A " is saved as "Site A".
            if (string.IsNullOrWhiteSpace(Name))
            {
                ErrorMessage = Localize("project_settings_error_name_required");
                return;
            }

            Project project;
            try
            {
                // The project as the service keeps it, so that the PUT keeps the fields this app doesn't know.
                var document = await _client.Get<JObject>("api/projects/" + _project.Id);
                document["name"] = Name.Trim();
                // The project stored locally is the one the service returns, not the local copy,
                // so the store holds what the service kept.
                project = (await _client.Put("projects", _project.Id.ToString(), document)).ToObject<Project>();
            }
            catch (HttpRequestException e)
            {
                // Returning here skips the repository save and the close, so a failed save changes
                // nothing locally.
                e.LogException("Project settings could not be saved");
                ErrorMessage = Localize("error_service_unreachable");
                return;
            }

            // Reached only after a successful PUT. The entry is keyed by the returned project's
            // id.
            _repository.Save(project.Id, project);
            await _navigationService.Close(this);
        }
    }
}
