/*
 * Wraps a WPFMediaKit VideoCaptureElement so callers can start and stop capture, read whether it
 * is playing and grab a still frame. The element's opened, ended, failed and closed events all
 * feed one MediaStateChanged event, raised with this behavior as sender and empty args. The
 * handlers are hooked in StartAttach and unhooked when its disposable is released.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WPFMediaKit.DirectShow.Controls;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace LannoDor.Behaviors;

public class CameraBehavior : AutoDisposeBehavior<VideoCaptureElement>
{
	public event EventHandler MediaStateChanged;

	public bool IsPlaying => this.AssociatedObject.IsPlaying;

	public void Stop()
	{
		this.AssociatedObject.Stop();
	}

	public void Play()
	{
		this.AssociatedObject.Play();
	}

	public BitmapSource TakeSnapshot()
	{
		// Before layout the size is zero, so no frame is rendered and null is returned.
		if (this.AssociatedObject.ActualWidth == 0 || this.AssociatedObject.ActualHeight == 0)
		{
			return null;
		}

		// Capture is stopped before rendering and is not restarted here, so callers must call Play
		// to resume. The size is truncated: a width of 640.7 renders 640 pixels at 96 DPI.
		this.AssociatedObject.Stop();
		var render = new RenderTargetBitmap((int)this.AssociatedObject.ActualWidth, (int)this.AssociatedObject.ActualHeight, 96, 96, PixelFormats.Pbgra32);
		render.Render(this.AssociatedObject);
		return render;
	}

	public override IDisposable StartAttach()
	{
		this.AssociatedObject.MediaClosed += this.RaiseMediaStateChanged;
		this.AssociatedObject.MediaEnded += this.RaiseMediaStateChanged;
		this.AssociatedObject.MediaFailed += this.RaiseMediaStateChanged;
		this.AssociatedObject.MediaOpened += this.RaiseMediaStateChanged;
		return Disposable.Create(() =>
		{
			this.AssociatedObject.MediaClosed -= this.RaiseMediaStateChanged;
            this.AssociatedObject.MediaEnded -= this.RaiseMediaStateChanged;
            this.AssociatedObject.MediaFailed -= this.RaiseMediaStateChanged;
            this.AssociatedObject.MediaOpened -= this.RaiseMediaStateChanged;
		});
	}

	private void RaiseMediaStateChanged(object sender, EventArgs args)
	{
		MediaStateChanged?.Invoke(this, EventArgs.Empty);
	}
}
