/*
 * Wraps a Canvas in a ContentControl and sends the wrapper's changes to that canvas through the
 * dispatcher captured when the wrapper is constructed, so other threads can add, update or clear
 * elements. Initialize must run first, because every add or update method returns early while
 * Child is null. Cleanup clears the canvas and nulls Child, after which work still queued finds
 * Child null and does nothing. Add and update methods queue their work with InvokeAsync and return
 * at once, while Clear and Cleanup block with Invoke. Count tracks elements added through the add
 * methods and goes back to zero on Clear.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using LannoDor.Client;
using LannoDor.Core.Extensions;

namespace LannoDor.Controls
{
    /// <summary>
    /// Canvas wrapper to prevent cross thread exceptions
    /// </summary>
    public class CanvasWrapper : ContentControl
    {
        /// <summary>
        /// UI thread dispatcher
        /// </summary>
        private Dispatcher CanvasDispatcher { get; } = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Initializes the child properties
        /// </summary>
        public void Initialize()
        {
            // Stretch alignment lets the canvas fill the whole content area of the wrapper.
            var child = new Canvas
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            // Child is set before Content, so the add methods see an initialized canvas from here
            // on.
            Child = child;
            Content = Child;
        }

        /// <summary>
        /// Child storage
        /// </summary>
        public Canvas Child { get; private set; }

        /// <summary>
        /// Teardown
        /// </summary>
        public void Cleanup()
        {
            // Clear runs while Child still refers to the canvas, so the children are removed
            // before the reference is dropped.
            Clear();
            // Child is nulled on the dispatcher thread; queued work that runs afterwards stops at
            // its own null check.
            CanvasDispatcher.Invoke(() => { Child = null; });
        }

        /// <summary>
        /// Add an element on the wrapper dispatcher
        /// </summary>
        /// <param name="builder">Builds the element to be added</param>
        public void AddOnDispatcher(Func<UIElement> builder)
        {
            // This check on the caller's thread avoids queueing work when the wrapper is not
            // initialized or has been cleaned up.
            if (Child is null)
            {
                return;
            }

            CanvasDispatcher.InvokeAsync(() =>
            {
                // Checked again because Cleanup may run between queueing and execution.
                if (Child is null)
                {
                    return;
                }

                // The builder runs on the dispatcher thread, so the element is created on the
                // thread that owns the canvas.
                var newImage = builder();
                Child.Children.Add(newImage);
                Count++;
            }).Task.FireAndForget();
        }

        /// <summary>
        /// Execute an Action on the wrapper dispatcher
        /// </summary>
        /// <param name="action">Action to be executed</param>
        public void ExecuteOnDispatcher(Action<Canvas> action)
        {
            // Returns only when there is no dispatcher; a null Child is handled inside the queued
            // work instead.
            if (CanvasDispatcher is null)
            {
                return;
            }

            CanvasDispatcher.InvokeAsync(() =>
            {
                if (Child is null)
                {
                    return;
                }

                action(Child);
            }).Task.FireAndForget();
        }

        /// <summary>
        /// Update all elements of a certain type on the canvas
        /// </summary>
        public void UpdateAllElementsOfType<T>(Action<T> updateAction) where T : UIElement
        {
            if (Child is null)
            {
                return;
            }

            CanvasDispatcher.InvokeAsync(() =>
            {
                if (Child is null)
                {
                    return;
                }

                // ToArray takes a snapshot, so updateAction may add or remove canvas children
                // without breaking the enumeration; OfType also matches subclasses of T.
                foreach (var element in Child.Children.OfType<T>().ToArray())
                {
                    updateAction(element);
                }
            }).Task.FireAndForget();
        }

        /// <summary>
        /// Add an image with custom color on dispatcher
        /// </summary>
        /// <param name="image">Image to be added</param>
        /// <param name="color">Image color</param>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        /// <param name="height"></param>
        /// <param name="width"></param>
        public void AddImageWithCustomColor(BitmapSource image, Color color, double posX, double posY, double height,
            double width)
        {
            if (Child is null)
            {
                return;
            }

            CanvasDispatcher.InvokeAsync(() =>
            {
                if (Child is null)
                {
                    return;
                }

                // The result is a tinted Rectangle, not an Image, so AddOrUpdateImage will never
                // match or replace it.
                var newImage = GenerateImageAsOpacityMask(image, color, posX, posY, height, width);
                Child.Children.Add(newImage);
                Count++;
            }).Task.FireAndForget();
        }

        /// <summary>
        /// Add an image on dispatcher
        /// </summary>
        /// <param name="image">Image to be added</param>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        /// <param name="height"></param>
        /// <param name="width"></param>
        public void AddOrUpdateImage(BitmapSource image, double posX, double posY, double height, double width)
        {
            if (Child is null)
            {
                return;
            }

            CanvasDispatcher.InvokeAsync(() =>
            {
                if (Child is null)
                {
                    return;
                }

                // Only Image children are searched, and a match needs top and left to differ by
                // less than double.Epsilon, which amounts to exact equality. For example, an
                // existing image at left 32, top 64 and a call with posX 32, posY 64 gets its
                // Source replaced and keeps its old height and width.
                var images = Child.Children.OfType<Image>().ToArray();
                foreach (var currentImage in images)
                {
                    var top = Canvas.GetTop(currentImage);
                    var left = Canvas.GetLeft(currentImage);
                    if (Math.Abs(top - posY) < double.Epsilon && Math.Abs(left - posX) < double.Epsilon)
                    {
                        currentImage.Source = image;
                        // The first match wins, and Count does not change on a replacement.
                        return;
                    }
                }

                var newImage = GenerateImage(image, posX, posY, height, width);
                Child.Children.Add(newImage);
                Count++;
            }).Task.FireAndForget();
        }

        /// <summary>
        /// Generate an image as OpacityMask
        /// </summary>
        private static Rectangle GenerateImageAsOpacityMask(BitmapSource image, Color color, double posX, double posY,
            double height, double width)
        {
            // The bitmap is used only as a mask: its alpha shape is kept and filled with the solid
            // color, and the mask keeps the bitmap's aspect ratio inside the rectangle.
            var rectImage = new Rectangle
            {
                OpacityMask = new ImageBrush(image) { Stretch = Stretch.Uniform },
                Fill = new SolidColorBrush(color),
                Stretch = Stretch.Fill,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Height = height,
                Width = width
            };

            // Nearest-neighbour scaling and aliased edges keep scaled pixels hard-edged, and the
            // cache hint lets the rendered brush be reused.
            RenderOptions.SetBitmapScalingMode(rectImage, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetCachingHint(rectImage, CachingHint.Cache);
            RenderOptions.SetEdgeMode(rectImage, EdgeMode.Aliased);

            // The canvas attached positions set here are the same values AddOrUpdateImage reads
            // back when matching.
            Canvas.SetTop(rectImage, posY);
            Canvas.SetLeft(rectImage, posX);

            return rectImage;
        }

        /// <summary>
        /// Generate an image
        /// </summary>
        private static FrameworkElement GenerateImage(BitmapSource image, double posX, double posY, double height,
            double width)
        {
            var newImage = new Image
            {
                Source = image,
                Stretch = Stretch.Uniform,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                Height = height,
                Width = width
            };

            // Same render options as the masked variant, so both kinds of element scale alike.
            RenderOptions.SetBitmapScalingMode(newImage, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetCachingHint(newImage, CachingHint.Cache);
            RenderOptions.SetEdgeMode(newImage, EdgeMode.Aliased);

            Canvas.SetTop(newImage, posY);
            Canvas.SetLeft(newImage, posX);

            return newImage;
        }

        /// <summary>
        /// Contains number of graph objects
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// Clear the canvas
        /// </summary>
        public void Clear()
        {
            // Invoke blocks the caller until the canvas is empty; exceptions are logged rather
            // than thrown, and the null-conditional lets Clear run after Cleanup.
            CanvasDispatcher.Invoke(() =>
            {
                try
                {
                    Child?.Children.Clear();
                    Count = 0;
                }
                catch (Exception e)
                {
                    e.LogException();
                }
            });
        }
    }
}
