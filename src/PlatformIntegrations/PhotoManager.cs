/*
 * Extends FileManager with photo capture and selection. TakePhoto adds a camera overlay to the
 * main window grid, awaits its result, removes it and keeps a best-effort copy in My Pictures.
 * Gallery picks and PhotoToBytes load each image, apply EXIF rotation, pass it through
 * Resize(2160, 2160) and encode JPEG. Device-info files are mapped without re-encoding.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using LannoDor.Controls.ViewerControls;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using LannoDor.Core.Services;
using LannoDor.Extensions;
using LannoDor.Logging;
using Image = System.Drawing.Image;

namespace LannoDor.PlatformIntegrations;

public class PhotoManager : FileManager, IPhotoManager
{
    /// <summary>
    /// Set through the callback the camera overlay calls, and handed to the next overlay, so the
    /// device choice carries over between TakePhoto calls.
    /// </summary>
    private string _lastInputDevicePath;
    private readonly ILogger _logger;

    public PhotoManager(IDeviceInfo deviceInfo, ILoggerFactory loggerFactory) : base(deviceInfo)
    {
        _logger = loggerFactory.GetLogger<PhotoManager>();
    }

    private void SavePhotoToMyPictures(byte[] data)
    {
        // The name is local time as fourteen digits, from year down to second, with a .jpg
        // extension.
        var photoPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
            $"{DateTime.Now:yyyyMMddHHmmss}.jpg");
        File.WriteAllBytes(photoPath, data);
    }

    private void SetSelectedInputDevicePath(string lastInputDevicePath)
    {
        _lastInputDevicePath = lastInputDevicePath;
    }

    public async Task<TakeOrSelectPhotoResult[]> TakePhoto()
    {
        CameraOverlayResult cameraOverlayResult;

        // The overlay is removed from the grid after its result arrives and is disposed when the
        // using block ends.
        using (var cameraOverlay = new CameraOverlay(SetSelectedInputDevicePath, _lastInputDevicePath))
        {
            var mainWindow = Application.Current.MainWindow;
            var contentContainer = (Grid)mainWindow.Content;
            contentContainer.Children.Add(cameraOverlay);
            cameraOverlayResult = await cameraOverlay.GetResult();
            contentContainer.Children.Remove(cameraOverlay);
        }

        // The time is taken after the overlay closes. OriginalFileName is its default string form,
        // so it follows the current culture.
        var takenOn = DateTimeOffset.Now;
        var photoFromCamera = new TakeOrSelectPhotoResult
        {
            PhotoBytes = cameraOverlayResult.Image,
            IsFromCamera = true,
            ShouldEdit = cameraOverlayResult.ShouldEdit,
            TakenOn = takenOn,
            OriginalFileName = takenOn.ToString()
        };

        // Saving the copy is best effort: a failure is logged as a warning and the photo is still
        // returned. A null image skips the save but still yields a one-element array with null
        // PhotoBytes.
        try
        {
            if (cameraOverlayResult.Image is not null)
            {
                SavePhotoToMyPictures(cameraOverlayResult.Image);
            }
        }
        catch (Exception e)
        {
            _logger.Warn(e,
                "Unable to save photo in My Pictures folder. Processing with LannoDor is not affected.");
        }

        return new[] { photoFromCamera };
    }

    public async Task<TakeOrSelectPhotoResult[]> SelectPhotosFromGallery()
    {
        var picBox = new OpenFileDialog
        {
            Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg",
            Multiselect = true
        };

        // A cancelled dialog returns an empty array. Each chosen path then goes through
        // GetPhotoResult.
        if (!picBox.ShowDialog().GetValueOrDefault()) return Array.Empty<TakeOrSelectPhotoResult>();

        return (await picBox.FileNames
                .SelectAsync(GetPhotoResult))
            .ToArray();
    }

    /// <summary>
    /// Loads with embedded color management and rotates the image by its EXIF data before resizing.
    /// Resize may return the same instance, so finally disposes only a distinct copy, and using
    /// disposes the original. The work is synchronous, returned as a completed task.
    /// </summary>
    private Task<TakeOrSelectPhotoResult> GetPhotoResult(string path)
    {
        using var image = Image.FromFile(path, true);
        Image resized = null;
        try
        {
            image.ApplyExifRotation();
            resized = image.Resize(2160, 2160);
            return Task.FromResult(new TakeOrSelectPhotoResult
            {
                PhotoBytes = resized.ToJpegBytes(),
                TakenOn = image.GetJpegExifTakenOn(),
                OriginalFileName = Path.GetFileNameWithoutExtension(path)
            });
        }
        finally
        {
            if (resized is not null && !ReferenceEquals(resized, image))
            {
                resized.Dispose();
            }
        }
    }

    /// <summary>
    /// Same load, rotate, resize and JPEG steps as GetPhotoResult, without the EXIF date or file
    /// name.
    /// </summary>
    public Task<byte[]> PhotoToBytes(string path)
    {
        using var image = Image.FromFile(path, true);
        Image resized = null;
        try
        {
            image.ApplyExifRotation();
            resized = image.Resize(2160, 2160);
            return Task.FromResult(resized.ToJpegBytes());
        }
        finally
        {
            if (resized is not null && !ReferenceEquals(resized, image))
            {
                resized.Dispose();
            }
        }
    }

    /// <summary>
    /// Forwards a null filter to the protected overload, which hides the inherited
    /// OpenFiles(string). That is why the overload reaches the device info through base.
    /// </summary>
    public virtual Task<TakeOrSelectPhotoResult[]> OpenFiles() => OpenFiles(null);

    /// <summary>
    /// The originating view is ignored; this always opens the gallery dialog.
    /// </summary>
    public virtual Task<TakeOrSelectPhotoResult[]> ShowSelectFrom(object originatingView) => SelectPhotosFromGallery();

    /// <summary>
    /// Bytes from the device info are kept as they are, without the rotation and resize used for
    /// gallery picks.
    /// </summary>
    protected async Task<TakeOrSelectPhotoResult[]> OpenFiles(string filter) =>
        (await base.OpenFiles(filter))
        .Select(openFileResult => new TakeOrSelectPhotoResult
        {
            Path = openFileResult.FileName,
            PhotoBytes = openFileResult.Data,
            TakenOn = openFileResult.TakenOn,
            OriginalFileName = Path.GetFileNameWithoutExtension(openFileResult.FileName)
        })
        .ToArray();
}
