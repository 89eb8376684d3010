// Stand-in for WPFMediaKit (camera device not rebuilt): a capture element that never plays.
using System.Windows;
using DirectShowLib;
using WPFMediaKit.DirectShow.MediaPlayers;

namespace WPFMediaKit.DirectShow.Controls
{
	/// <summary>
	/// No capture backend exists here, so Play always raises MediaFailed and the element renders nothing.
	/// </summary>
	public class VideoCaptureElement : FrameworkElement
	{
		public static readonly DependencyProperty VideoCaptureDeviceProperty =
			DependencyProperty.Register(nameof(VideoCaptureDevice), typeof(DsDevice), typeof(VideoCaptureElement), new FrameworkPropertyMetadata(null));

		public DsDevice VideoCaptureDevice
		{
			get => (DsDevice)GetValue(VideoCaptureDeviceProperty);
			set => SetValue(VideoCaptureDeviceProperty, value);
		}

		public bool IsPlaying { get; private set; }

		public event EventHandler MediaOpened;
		public event EventHandler MediaClosed;
		public event EventHandler MediaEnded;
		public event EventHandler<MediaFailedEventArgs> MediaFailed;

		public void Play()
		{
			var message = VideoCaptureDevice == null ? "No video capture device is selected." : $"The camera '{VideoCaptureDevice.Name}' cannot be opened: no capture backend.";
			MediaFailed?.Invoke(this, new MediaFailedEventArgs(message, new NotSupportedException(message)));
		}

		public void Stop()
		{
			if (!IsPlaying)
				return;
			IsPlaying = false;
			MediaClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
