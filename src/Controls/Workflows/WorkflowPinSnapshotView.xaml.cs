/*
 * Shows a page image inside a fixed 310 by 220 frame, shifted so that the pin's point sits at the
 * frame centre under a pin marker. Changes to the current WorkflowViewModel's properties and to
 * PageImage's Source both lead to Layout. Layout asks WorkflowPinCropHelper for a crop based on
 * the pin and the page sizes, then offsets the image. It hides the image when there is no view
 * model, no bitmap or an empty crop.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using LannoDor.Core.Helpers;
using LannoDor.Core.ViewModels.Workflows.Entities;

namespace LannoDor.Controls.Workflows
{
    /// <summary>
    /// Renders a step's cropped page-snapshot inside the configured frame and places a pin
    /// marker over it. All position math is delegated to the shared
    /// <see cref="WorkflowPinCropHelper"/>.
    /// </summary>
    public partial class WorkflowPinSnapshotView : UserControl
    {
        /// <summary>
        /// Both Layout and the crop helper use this frame size in layout units, so the frame centre
        /// is at (155, 110).
        /// </summary>
        private const int FrameWidth = 310;
        private const int FrameHeight = 220;

        private WorkflowViewModel _viewModel;

        public WorkflowPinSnapshotView()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;

            // The page image can arrive (or be swapped) after PinX/PinY already changed; re-position when it lands.
            var sourceDescriptor = DependencyPropertyDescriptor.FromProperty(Image.SourceProperty, typeof(Image));
            EventHandler onSourceChanged = (_, _) => Layout();

            Loaded += (_, _) =>
            {
                // Removing the handler before adding it stops a repeated Loaded from registering
                // the Source handler twice.
                sourceDescriptor.RemoveValueChanged(PageImage, onSourceChanged);
                sourceDescriptor.AddValueChanged(PageImage, onSourceChanged);
                // Unloaded unsubscribes but keeps _viewModel, so a reload unsubscribes once more
                // before subscribing again and never leaves two handlers.
                Detach();
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged += OnViewModelPropertyChanged;
                }
                Layout();
            };

            Unloaded += (_, _) =>
            {
                sourceDescriptor.RemoveValueChanged(PageImage, onSourceChanged);
                Detach();
            };
        }

        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribe from the previous view model first, so that it stops triggering Layout
            // once it is replaced.
            Detach();
            _viewModel = e.NewValue as WorkflowViewModel;
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
            Layout();
        }

        private void Detach()
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(WorkflowViewModel.PinX):
                case nameof(WorkflowViewModel.PinY):
                case nameof(WorkflowViewModel.PinDocumentWidth):
                case nameof(WorkflowViewModel.PinDocumentHeight):
                    // Only the four inputs of the crop calculation cause a re-layout, and it is
                    // queued on the control's dispatcher rather than run inside the notification.
                    Dispatcher.BeginInvoke(new System.Action(Layout));
                    break;
            }
        }

        private void Layout()
        {
            // The marker is centred on every call, offset so that its tip lands on the frame
            // centre, even when the image is then hidden.
            Canvas.SetLeft(Marker, (FrameWidth / 2.0) - WorkflowPinMarker.TipOffset.X);
            Canvas.SetTop(Marker, (FrameHeight / 2.0) - WorkflowPinMarker.TipOffset.Y);

            if (_viewModel == null || PageImage.Source is not System.Windows.Media.Imaging.BitmapSource source)
            {
                PageImage.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            var crop = WorkflowPinCropHelper.CalculateCropRect(
                _viewModel.PinX,
                _viewModel.PinY,
                _viewModel.PinDocumentWidth,
                _viewModel.PinDocumentHeight,
                source.PixelWidth,
                source.PixelHeight,
                FrameWidth,
                FrameHeight);

            if (crop.Width == 0 || crop.Height == 0)
            {
                PageImage.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            // This is the pin in image pixels; for example, crop.X of 100 and PinRelativeX of 55
            // give 155, so the image's left edge is 155 - 155 = 0.
            var pinImageX = crop.X + crop.PinRelativeX;
            var pinImageY = crop.Y + crop.PinRelativeY;

            // Sizing the image to its pixel dimensions makes one image pixel one layout unit,
            // which matches the helper's pixel coordinates.
            PageImage.Width = source.PixelWidth;
            PageImage.Height = source.PixelHeight;
            Canvas.SetLeft(PageImage, (FrameWidth / 2.0) - pinImageX);
            Canvas.SetTop(PageImage, (FrameHeight / 2.0) - pinImageY);
            PageImage.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
