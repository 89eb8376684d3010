/*
 * Edits a text or arrow markup in an accessory view. Prepare copies the markup's text and note
 * into editable properties and flags the markup as shown. Save writes them back through the
 * annotation service or onto the markup, and Cancel closes without writing. Both end in Done,
 * which clears the flag and closes the view, so every way out resets it.
 */
using LannoDor.Client.Entities.Annotations;
using LannoDor.Core.Services;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Annotations
{
    /// <summary>
    /// Writes the text of a text markup, or of an arrow, and its note. A new text left empty is
    /// removed.
    /// </summary>
    public class TextAccessoryViewModel : BaseViewModel, IMvxViewModel<AnnotationViewModel>
    {
        private readonly AnnotationService _service;
        private readonly IMvxNavigationService _navigationService;
        private string _text;
        private string _description;

        public TextAccessoryViewModel(AnnotationService service, IMvxNavigationService navigationService)
        {
            _service = service;
            _navigationService = navigationService;
            SaveCommand = new MvxAsyncCommand(Save);
            CancelCommand = new MvxAsyncCommand(Cancel);
        }

        public AnnotationViewModel Annotation { get; private set; }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        /// <summary>
        /// Texts carry a note; arrows only their label.
        /// </summary>
        public bool HasDescription => Annotation?.AnnotationType == AnnotationType.Text;

        public MvxAsyncCommand SaveCommand { get; }

        public MvxAsyncCommand CancelCommand { get; }

        public void Prepare(AnnotationViewModel parameter)
        {
            Annotation = parameter;
            Text = parameter.Text;
            Description = parameter.TextInfo?.Description;
            parameter.AccessoryShown = true;
        }

        private async Task Save()
        {
            // A blank text on anything but an arrow counts as cancelling. Cancel then deletes the
            // markup only if its stored text is also blank, so clearing a markup that already had
            // text keeps the old text.
            if (string.IsNullOrWhiteSpace(Text) && Annotation.AnnotationType != AnnotationType.Arrow)
            {
                await Cancel();
                return;
            }

            // A markup the service holds gets its text, and for texts only its note, through the
            // service. Any other markup only gets its text set, and the note typed is not kept.
            if (_service.Annotations.Contains(Annotation))
                _service.UpdateText(Annotation, Text, HasDescription ? Description : null);
            else
                Annotation.Text = Text;
            await Done();
        }

        private async Task Cancel()
        {
            if (string.IsNullOrWhiteSpace(Annotation.Text) && Annotation.AnnotationType != AnnotationType.Arrow)
                _service.DeleteAnnotations(new[] { Annotation });
            await Done();
        }

        private Task Done()
        {
            Annotation.AccessoryShown = false;
            return _navigationService.Close(this);
        }
    }
}
