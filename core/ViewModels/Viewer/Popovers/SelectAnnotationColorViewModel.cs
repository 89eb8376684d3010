/*
 * Sets the service's CurrentColor from the palette or from the nested CustomColorViewModel, and
 * closes the popover in both cases. The custom picker's apply action goes through
 * SelectColorCommand, so both paths share one set-and-close step.
 */
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Color = LannoDor.Client.Entities.Annotations.Color;

namespace LannoDor.Core.ViewModels.Viewer.Popovers
{
    /// <summary>
    /// The colour of new markups (and of the selected ones): a palette colour or a custom one.
    /// </summary>
    public class SelectAnnotationColorViewModel : BaseViewModel
    {
        private readonly AnnotationService _service;
        private bool _isCustomColorsEnabled;

        public SelectAnnotationColorViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            _service = service;
            SelectColorCommand = new MvxAsyncCommand<Color>(async color =>
            {
                service.CurrentColor = color;
                await navigationService.Close(this);
            });
            // Switches between the palette and the custom picker; nothing is applied until a
            // colour is chosen.
            ShowCustomColorsCommand = new MvxCommand(() => IsCustomColorsEnabled = !IsCustomColorsEnabled);
            // The custom picker starts at the service's current colour, so its wheel thumb and hex
            // field show it. That colour is read once, here at construction.
            CustomColor = new CustomColorViewModel(color => SelectColorCommand.Execute(color)) { Color = service.CurrentColor };
        }

        public IEnumerable<Color> Colors => Color.Palette.Select(p => p.Color);

        public Color CurrentColor => _service.CurrentColor;

        public CustomColorViewModel CustomColor { get; }

        public bool IsCustomColorsEnabled
        {
            get => _isCustomColorsEnabled;
            set => SetProperty(ref _isCustomColorsEnabled, value);
        }

        public MvxAsyncCommand<Color> SelectColorCommand { get; }

        public MvxCommand ShowCustomColorsCommand { get; }
    }
}
