// Stand-in for WPFMediaKit (camera device not rebuilt): arguments of VideoCaptureElement.MediaFailed.
namespace WPFMediaKit.DirectShow.MediaPlayers
{
	public class MediaFailedEventArgs : EventArgs
	{
		public MediaFailedEventArgs(string message, Exception exception)
		{
			Message = message;
			Exception = exception;
		}

		public string Message { get; }

		public Exception Exception { get; }
	}
}
