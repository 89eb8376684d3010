using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Extensions;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Annotations
{
    /// <summary>
    /// A layer of the open page and its markups; hiding it hides them.
    /// </summary>
    public class LayerViewModel : MvxNotifyPropertyChanged
    {
        private bool _isVisible = true;
        private bool _isSelected;

        public LayerViewModel(Layer model, string accountId)
        {
            Model = model;
            IsOwner = model.OwnerId == null || model.OwnerId == accountId;
        }

        public Layer Model { get; private set; }

        public Guid Id => Model.Id;

        public string Name => Model.Name;

        public LayerPermission Permission => Model.Permission;

        public bool IsOwner { get; }

        public bool IsPrivateDefault => Model.IsDefault && Model.Permission == LayerPermission.Private;

        public bool IsPublicDefault => Model.IsDefault && Model.Permission != LayerPermission.Private;

        /// <summary>
        /// Markups can be drawn on it: the owner's layers and public layers open for writing.
        /// </summary>
        public bool CanWrite => IsOwner || Model.Permission == LayerPermission.PublicWrite;

        /// <summary>
        /// The markup tools' state while this is the current layer: locked when it can't be written.
        /// </summary>
        public AnnotationToolState ToolState => CanWrite ? AnnotationToolState.Normal : AnnotationToolState.Locked;

        public ObservableList<AnnotationViewModel> Annotations { get; } = new();

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// New markups go to the selected layer.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public void Update(Layer model)
        {
            Model = model;
            RaiseAllPropertiesChanged();
        }
    }
}
