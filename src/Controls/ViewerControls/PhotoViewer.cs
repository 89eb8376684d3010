/*
 * Shows an image source either in a panorama view or in a plain image layer, chosen by the
 * source's type. OnApplyTemplate resolves three named template parts into fields, and IsReady
 * stays false until all three are set. Changes to Source flow from the dependency property
 * callback into UpdateSource, which picks the target view, makes only that view visible and
 * assigns the image to it. AnnotationViewModels and ViewModel are never read by this class and
 * serve only as values the template can bind to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LannoDor.Core.Extensions;
using LannoDor.Core.ViewModels.Annotations;
using LannoDor.Core.ViewModels.Viewer;
using LannoDor.Extensions;
using LannoDor.Views.Viewer;

namespace LannoDor.Controls.ViewerControls
{
    [TemplatePart(Name = ImageViewerPart, Type = typeof(Image))]
    [TemplatePart(Name = ImageRootLayerPart, Type = typeof(Grid))]
    [TemplatePart(Name = SimpleAnnotationLayerPart, Type = typeof(SimpleAnnotationLayer))]
    [TemplatePart(Name = PanoViewPart, Type = typeof(PanoView))]
    public class PhotoViewer : Control, IImageControl
    {
        #region Const

        /// <summary>
        /// These names must match both the TemplatePart attributes above and the x:Name values in
        /// the control template, because OnApplyTemplate looks each part up by them.
        /// </summary>
        private const string ImageViewerPart = "PART_ImageViewer";
        private const string ImageRootLayerPart = "PART_RootLayer";
        private const string SimpleAnnotationLayerPart = "PART_SimpleAnnotationLayer";
        private const string PanoViewPart = "PART_PanoView";

        #endregion

        #region Types of Dependency Properties

        public static readonly DependencyProperty AnnotationViewModelsProperty = DependencyProperty.Register(
            nameof(AnnotationViewModels), typeof(ObservableList<AnnotationViewModel>), typeof(PhotoViewer),
            new PropertyMetadata(null));

        public ObservableList<AnnotationViewModel> AnnotationViewModels
        {
            get => (ObservableList<AnnotationViewModel>)GetValue(AnnotationViewModelsProperty);
            set => SetValue(AnnotationViewModelsProperty, value);
        }

        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(SimpleLayersViewModel), typeof(PhotoViewer), new PropertyMetadata(null));

        public SimpleLayersViewModel ViewModel
        {
            get => (SimpleLayersViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            nameof(Source), typeof(ImageSource), typeof(PhotoViewer), new PropertyMetadata(null, OnSourceChanged));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        #endregion

        #region fields

        private PanoView _panoView;
        private Image _imageView;
        private Grid _imageRootLayer;

        #endregion

        #region Properties

        /// <summary>
        /// False before OnApplyTemplate has run, so UpdateSource does nothing until the template
        /// parts exist.
        /// </summary>
        private bool IsReady => _imageView != null && _panoView != null && _imageRootLayer != null;

        #endregion

        static PhotoViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PhotoViewer), new FrameworkPropertyMetadata(typeof(PhotoViewer)));
        }
        
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _panoView = this.FindChildControl<PanoView>(PanoViewPart).ValidateNotNull(PanoViewPart);
            _imageView = this.FindChildControl<Image>(ImageViewerPart).ValidateNotNull(ImageViewerPart);
            _imageRootLayer = this.FindChildControl<Grid>(ImageRootLayerPart).ValidateNotNull(ImageRootLayerPart);

            // A Source set before the template was applied was dropped by UpdateSource because
            // IsReady was false, so it is applied again here.
            if (Source != null)
            {
                UpdateSource(Source);
            }
        }

        private void UpdateSource(ImageSource source)
        {
            if (!IsReady)
            {
                return;
            }

            // A null source clears both views and then falls through to the switch. Null matches
            // no BitmapImage pattern, so the default branch shows the plain layer with a null
            // Source, and the viewer ends up empty on that layer.
            if (source == null)
            {
                ResetSource();
            }

            switch (source)
            {
                // Only a BitmapImage that IsPanoramaImage accepts goes to the panorama view. Any
                // other ImageSource takes the default branch. The view that is hidden keeps
                // whatever image it held before and is only hidden.
                case BitmapImage bitmapImage when bitmapImage.IsPanoramaImage():
                    SetVisible(_panoView);
                    _panoView.Image = bitmapImage;
                    break;
                default:
                    SetVisible(_imageRootLayer);
                    _imageView.Source = source;
                    break;
            }
        }

        private void ResetSource()
        {
            _panoView.Image = null;
            _imageView.Source = null;
        }

        private void SetVisible(FrameworkElement view)
        {
            // When it is not chosen, the plain layer is Hidden and keeps its layout space, while
            // the panorama view is Collapsed and takes none.
            _imageRootLayer.Visibility = _imageRootLayer == view ? Visibility.Visible : Visibility.Hidden;
            _panoView.Visibility = _panoView == view ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void OnSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var viewer = sender as PhotoViewer;
            // A new value that is not an ImageSource becomes null here and is handled like a
            // cleared source.
            var source = args.NewValue as ImageSource;

            if (viewer == null)
            {
                return;
            }

            viewer.UpdateSource(source);
        }
    }
}
