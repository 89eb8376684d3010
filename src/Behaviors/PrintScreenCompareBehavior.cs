/*
 * Captures whichever comparison viewer is showing as a PNG and passes the file path to a bound
 * share command when the attached button is clicked. OnAttached resolves the storage service,
 * builds a Captures folder under its persistent data path, creates that folder and keeps the path
 * in _capturePath, which every click reuses. On each click, IsSideBySide picks SideBySideViewer or
 * StackedViewer, and SaveAsPng renders it into current.png in that folder. The resulting path and
 * the button itself then go into ShareParameters, which is handed to ShareCommand.
 */
using MvvmCross;
using Microsoft.Xaml.Behaviors;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.ViewModels.Viewer;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LannoDor.Views.Viewer;

namespace LannoDor.Behaviors
{
    public class PrintScreenCompareBehavior : Behavior<Button>
    {
        /// <summary>
        /// Command that receives the ShareParameters built on each click; it is read only at click
        /// time, so it may be bound after the behavior attaches.
        /// </summary>
        public static readonly DependencyProperty ShareCommandProperty =
            DependencyProperty.Register(
                    nameof(ShareCommand),
                    typeof(ICommand),
                    typeof(PrintScreenCompareBehavior),
                    new PropertyMetadata(null));

        public static readonly DependencyProperty StackedViewerProperty =
            DependencyProperty.Register(
                    nameof(StackedViewer),
                    typeof(StackComparer),
                    typeof(PrintScreenCompareBehavior),
                    new PropertyMetadata(null));

        public static readonly DependencyProperty SideBySideViewerProperty =
            DependencyProperty.Register(
                    nameof(SideBySideViewer),
                    typeof(SideBySideComparer),
                    typeof(PrintScreenCompareBehavior),
                    new PropertyMetadata(null));

        /// <summary>
        /// Chooses the capture source at click time: true renders SideBySideViewer, and false, the
        /// default, renders StackedViewer.
        /// </summary>
        public static readonly DependencyProperty IsSideBySideProperty =
            DependencyProperty.Register(
                    nameof(IsSideBySide),
                    typeof(bool),
                    typeof(PrintScreenCompareBehavior),
                    new PropertyMetadata(false));

        /// <summary>
        /// Captures folder, set once in OnAttached and passed to SaveAsPng on every click.
        /// </summary>
        private string _capturePath;

        public ICommand ShareCommand
        {
            get => (ICommand)GetValue(ShareCommandProperty);
            set => SetValue(ShareCommandProperty, value);
        }

        public StackComparer StackedViewer
        {
            get => (StackComparer)GetValue(StackedViewerProperty);
            set => SetValue(StackedViewerProperty, value);
        }

        public SideBySideComparer SideBySideViewer
        {
            get => (SideBySideComparer)GetValue(SideBySideViewerProperty);
            set => SetValue(SideBySideViewerProperty, value);
        }

        public bool IsSideBySide
        {
            get => (bool)GetValue(IsSideBySideProperty);
            set => SetValue(IsSideBySideProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Click += AssociatedObject_Click;

            var storageLocationService = Mvx.IoCProvider.Resolve<IStorageLocationService>();
            // Directory.CreateDirectory does nothing when the folder already exists, so attaching
            // again leaves earlier captures in place.
            _capturePath = Path.Combine(storageLocationService.GetPersistentDataPath(), "Captures");
            Directory.CreateDirectory(_capturePath);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Click -= AssociatedObject_Click;
            base.OnDetaching();
        }

        private void AssociatedObject_Click(object sender, RoutedEventArgs e)
        {
            // Both branches write the same file name, so each click overwrites the previous
            // capture.
            string capturePath = IsSideBySide
                                     ? SaveAsPng(SideBySideViewer, _capturePath, "current.png")
                                     : SaveAsPng(StackedViewer, _capturePath, "current.png");

            var paramaters = new DocumentViewerViewModel.ShareParameters
                             {
                                     OriginatingView = AssociatedObject,
                                     CurrentViewFilePath = capturePath
                             };

            ShareCommand.ExecuteIfPossible(paramaters);
        }

        private string SaveAsPng(UIElement element, string capturePath, string fileName)
        {
            // Sizes are truncated to whole pixels, so a RenderSize of 800.6 by 450.9 gives an 800
            // by 450 bitmap; at 96 DPI one pixel equals one device-independent unit, so the image
            // is at layout scale.
            var renderTargetBitmap = new RenderTargetBitmap(
                    (int)element.RenderSize.Width,
                    (int)element.RenderSize.Height,
                    96d,
                    96d,
                    System.Windows.Media.PixelFormats.Pbgra32);
            // Render draws the element as it currently looks, so the image shows what the viewer
            // displayed at the moment of the click.
            renderTargetBitmap.Render(element);

            var pngBitmapEncoder = new PngBitmapEncoder();
            var bitmapFrame = BitmapFrame.Create(renderTargetBitmap);
            pngBitmapEncoder.Frames.Add(bitmapFrame);

            string filePath = Path.Combine(capturePath, fileName);

            // Any exception while creating or writing the file is caught and ignored, and filePath
            // is still returned, so the caller receives a path whether or not the write succeeded.
            try
            {
                using (var file = File.Create(filePath))
                {
                    pngBitmapEncoder.Save(file);
                    file.Flush();
                    file.Close();
                }
            }
            catch (Exception)
            {
            }

            return filePath;
        }
    }
}
