/*
 * Captures an annotated photo when the attached button is clicked and CanAnnotatePhoto is true. It
 * renders the image viewer and its annotation layer from the enclosing "MasterGrid" into a PNG
 * file. That file is written to a "Captures" folder under persistent storage. The file is then
 * read back and its bytes are passed to SavePhotoCommand. The folder path is resolved once on
 * attach and reused for every click.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MvvmCross;
using Microsoft.Xaml.Behaviors;
using LannoDor.Controls.ViewerControls;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Extensions;

namespace LannoDor.Behaviors
{
  using Button = System.Windows.Controls.Button;

  public class EditPhotoBehavior : Behavior<Button>
  {
    public static readonly DependencyProperty SavePhotoCommandProperty =
      DependencyProperty.Register(
        "SavePhotoCommand",
        typeof(ICommand),
        typeof(EditPhotoBehavior),
        new PropertyMetadata(null));

    public static readonly DependencyProperty CanAnnotatePhotoProperty =
      DependencyProperty.Register(
        "CanAnnotatePhoto",
        typeof(bool),
        typeof(EditPhotoBehavior),
        new PropertyMetadata(false));

    private string _capturePath;

    public ICommand SavePhotoCommand
    {
      get => (ICommand)GetValue(SavePhotoCommandProperty);
      set => SetValue(SavePhotoCommandProperty, value);
    }

    public bool CanAnnotatePhoto
    {
      get => (bool)GetValue(CanAnnotatePhotoProperty);
      set => SetValue(CanAnnotatePhotoProperty, value);
    }

    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.Click += AssociatedObject_Click;
      IStorageLocationService service = Mvx.IoCProvider.Resolve<IStorageLocationService>();
      // CreateDirectory does nothing if the folder already exists, so attaching again is harmless.
      _capturePath = Path.Combine(service.GetPersistentDataPath(), "Captures");
      Directory.CreateDirectory(_capturePath);
    }

    protected override void OnDetaching()
    {
      AssociatedObject.Click -= AssociatedObject_Click;
      base.OnDetaching();
    }

    private void AssociatedObject_Click(object sender, RoutedEventArgs e)
    {
      if (!CanAnnotatePhoto)
      {
        return;
      }

      Grid? toCapture = AssociatedObject.FindParentControl<Grid>("MasterGrid");
      // Every click writes to the same file name, so each capture replaces the previous one.
      var data = File.ReadAllBytes(SaveAsPng(toCapture!, _capturePath, "edited.png"));
      SavePhotoCommand.Execute(data);
    }

    private string SaveAsPng(UIElement element, string capturePath, string fileName)
    {
      Grid? root = element as Grid;
      Image? image = root.FindChildControl<Image>("PART_ImageViewer");
      SimpleAnnotationLayer? drawingGrid = root.FindChildControl<SimpleAnnotationLayer>("");
      // The size is truncated to whole pixels: a 640.7 by 480.2 image gives a 640 by 480 bitmap.
      // At 96 DPI, one pixel equals one device-independent unit.
      var renderTarget = new RenderTargetBitmap(
        (int)image.RenderSize.Width,
        (int)image.RenderSize.Height,
        96,
        96,
        PixelFormats.Pbgra32);

      if (root is not null)
      {
        // The order matters: the annotation layer is rendered second, so its strokes lie on top of
        // the photo.
        renderTarget.Render(image);
        renderTarget.Render(drawingGrid.MainContainer);
      }

      var pngImage = new PngBitmapEncoder();
      var frame = BitmapFrame.Create(renderTarget);
      pngImage.Frames.Add(frame);

      var path = Path.Combine(capturePath, fileName);

      try
      {
        using System.IO.FileStream? stream = File.Create(path);
        pngImage.Save(stream);
        stream.Flush();
        stream.Close();
      }
      catch (Exception)
      {
        // Do nothing
      }

      return path;
    }
  }
}
