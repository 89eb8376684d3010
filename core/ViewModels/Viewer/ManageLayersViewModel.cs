/*
 * Backs the layer popover over AnnotationService, whose layer list, current layer and edition mode
 * it reads and changes directly. When the service is in Layers mode, a tapped writable layer
 * receives the selected markups and the popover closes; otherwise that layer becomes the one new
 * markups go to. Closing from here, by CloseCommand or after a move, returns the mode to Normal.
 * Prepare only records whether the popover was opened for measure groups.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Extensions;
using LannoDor.Core.Services;
using LannoDor.Core.ViewModels.Annotations;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The page's layers: show or hide them, choose the one new markups go to, add, share or delete
    /// one. While markups are moved to another layer, picking a layer moves them there.
    /// </summary>
    public class ManageLayersViewModel : BaseViewModel, IMvxViewModel<bool>
    {
        private readonly AnnotationService _service;
        private readonly IMvxNavigationService _navigationService;
        private string _newLayerName;

        public ManageLayersViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            _service = service;
            _navigationService = navigationService;
            SelectLayerCommand = new MvxAsyncCommand<LayerViewModel>(SelectLayer);
            AddLayerCommand = new MvxAsyncCommand(AddLayer, () => !string.IsNullOrWhiteSpace(NewLayerName));
            // Only the owner may delete or share a layer, never the default layer, and a null
            // parameter is refused too.
            DeleteLayerCommand = new MvxAsyncCommand<LayerViewModel>(service.DeleteLayer, l => l is { IsOwner: true, Model.IsDefault: false });
            ShareLayerCommand = new MvxAsyncCommand<LayerViewModel>(l => AnnotationPopovers.Show<SelectUsersForSharedLayerViewModel, LayerViewModel>(l),
                l => l is { IsOwner: true, Model.IsDefault: false });
            CloseCommand = new MvxAsyncCommand(Close);
        }

        /// <summary>
        /// Opened from the measure sidebar, for measures.
        /// </summary>
        public bool IsChangingGroupLayers { get; private set; }

        /// <summary>
        /// MeasureGroups when opened for measures, for the popover's size.
        /// </summary>
        public EditionMode EditionMode => IsChangingGroupLayers ? EditionMode.MeasureGroups : EditionMode.Normal;

        /// <summary>
        /// Read live from the service, not stored, so it follows the service's mode at each tap.
        /// </summary>
        public bool IsMovingAnnotations => _service.Mode == EditionMode.Layers;

        public ObservableList<LayerViewModel> Layers => _service.Layers;

        public string NewLayerName
        {
            get => _newLayerName;
            set
            {
                SetProperty(ref _newLayerName, value);
                AddLayerCommand.RaiseCanExecuteChanged();
            }
        }

        public MvxAsyncCommand<LayerViewModel> SelectLayerCommand { get; }

        public MvxAsyncCommand AddLayerCommand { get; }

        public MvxAsyncCommand<LayerViewModel> DeleteLayerCommand { get; }

        public MvxAsyncCommand<LayerViewModel> ShareLayerCommand { get; }

        public MvxAsyncCommand CloseCommand { get; }

        public void Prepare(bool parameter) => IsChangingGroupLayers = parameter;

        private async Task SelectLayer(LayerViewModel layer)
        {
            // A layer the user cannot write to is ignored in both modes, neither receiving markups
            // nor becoming current.
            if (!layer.CanWrite)
                return;
            if (IsMovingAnnotations)
            {
                // The whole current selection moves at once, then the popover closes and leaves
                // moving mode.
                _service.ChangeLayer(_service.SelectedAnnotations, layer);
                await Close();
                return;
            }

            _service.CurrentLayer = layer;
        }

        private async Task AddLayer()
        {
            // A new layer is private, takes the trimmed input as its name and becomes current;
            // clearing the name afterwards also disables AddLayerCommand until a name is typed
            // again.
            _service.CurrentLayer = await _service.AddLayer(NewLayerName.Trim(), LayerPermission.Private);
            NewLayerName = null;
        }

        private Task Close()
        {
            if (IsMovingAnnotations)
                _service.Mode = EditionMode.Normal;
            return _navigationService.Close(this);
        }
    }
}
