/*
 * Base of the takeoff markup popups: Prepare stores the tapped markup, and the read-only
 * properties read its layer, author, date and text, each null until then or when missing.
 * CloseCommand closes the popup through navigation.
 */
using LannoDor.Core.ViewModels.Editor;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace LannoDor.Core.ViewModels.Viewer
{
    /// <summary>
    /// The popup of a takeoff markup selected on the page: its takeoff layer, author, date and
    /// text.
    /// </summary>
    public abstract class EstimatePopupViewModel : BaseViewModel, IMvxViewModel<SmartPathAnnotationViewModel>
    {
        protected EstimatePopupViewModel(IMvxNavigationService navigationService)
        {
            CloseCommand = new MvxAsyncCommand(() => navigationService.Close(this));
        }

        public SmartPathAnnotationViewModel Annotation { get; private set; }

        public string LayerName => Annotation?.LayerName;

        public string Author => Annotation?.SmartPathAnnotation?.Author;

        /// <summary>
        /// A creation time left at its default value gives null, so no date is shown.
        /// </summary>
        public DateTimeOffset? Date => Annotation?.SmartPathAnnotation?.CreatedAt is { } date && date != default ? date : null;

        public string Text => Annotation?.SmartPathAnnotation?.Text;

        public MvxAsyncCommand CloseCommand { get; }

        public virtual void Prepare(SmartPathAnnotationViewModel parameter) => Annotation = parameter;
    }
}
