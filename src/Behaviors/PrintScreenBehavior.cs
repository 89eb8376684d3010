/*
 * Takes two PNG snapshots of a document view when the attached button is clicked, and hands their
 * paths to ShareCommand. The capture folder, Captures under the persistent data path from the
 * MvvmCross IoC container, is created on attach. A click renders the ScrollViewer's content once
 * as it is, then again while the DocumentViewer's TemporaryScaleReset scope is open. The two
 * renders are written to current.png and currentFull.png, and both paths are passed in
 * ShareParameters together with the button.
 */
using System;
using LannoDor.Extensions;
using Microsoft.Xaml.Behaviors;
using LannoDor.Core.ViewModels.Viewer;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LannoDor.Core.Extensions;
using LannoDor.Core.PlatformIntegrations;
using System.IO;
using LannoDor.Controls.ViewerControls;
using DocumentViewer = LannoDor.Controls.ViewerControls.DocumentViewer;
using MvvmCross;

namespace LannoDor.Behaviors
{
	public class PrintScreenBehavior : Behavior<Button>
	{
		public static readonly DependencyProperty ShareCommandProperty =
			DependencyProperty.Register(nameof(ShareCommand), typeof(ICommand), typeof(PrintScreenBehavior), new PropertyMetadata(null));

		public static readonly DependencyProperty DocumentViewerProperty =
			DependencyProperty.Register(nameof(DocumentViewer), typeof(DocumentViewer), typeof(PrintScreenBehavior), new PropertyMetadata(null));


		public static readonly DependencyProperty ScrollViewerProperty =
			DependencyProperty.Register(nameof(ScrollViewer), typeof(ScrollViewer), typeof(PrintScreenBehavior), new PropertyMetadata(null));

		private string _capturePath;

		public ICommand ShareCommand
		{
			get { return (ICommand)GetValue(ShareCommandProperty); }
			set { SetValue(ShareCommandProperty, value); }
		}

		public DocumentViewer DocumentViewer
		{
			get { return (DocumentViewer)GetValue(DocumentViewerProperty); }
			set { SetValue(DocumentViewerProperty, value); }
		}

		public ScrollViewer ScrollViewer
		{
			get { return (ScrollViewer)GetValue(ScrollViewerProperty); }
			set { SetValue(ScrollViewerProperty, value); }
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.Click += AssociatedObject_Click;

			// Resolving here requires the IoC container to be set up before the behavior attaches;
			// CreateDirectory does nothing if the folder already exists.
			var storageLocationService = Mvx.IoCProvider.Resolve<IStorageLocationService>();

			_capturePath = System.IO.Path.Combine(storageLocationService.GetPersistentDataPath(), "Captures");

			Directory.CreateDirectory(_capturePath);
		}

		protected override void OnDetaching()
		{
			AssociatedObject.Click -= AssociatedObject_Click;

			base.OnDetaching();
		}

		private void AssociatedObject_Click(object sender, RoutedEventArgs e)
		{
			// Fixed file names mean each click overwrites the previous captures.
			var currentViewFilePath = SaveAsPng(ScrollViewer, _capturePath, "current.png");

			string fullSheetFilePath;
			// The second capture is rendered inside the using block, before the disposable from
			// TemporaryScaleReset is released.
			using (DocumentViewer.TemporaryScaleReset())
			{
				fullSheetFilePath = SaveAsPng(ScrollViewer, _capturePath, "currentFull.png");
			}

			var shareParameters = new DocumentViewerViewModel.ShareParameters
			{
				OriginatingView = AssociatedObject,
				CurrentViewFilePath = currentViewFilePath,
				FullSheetFilePath = fullSheetFilePath,
			};

			ShareCommand.ExecuteIfPossible(shareParameters);
		}

		private string SaveAsPng(UIElement element, string capturePath, string fileName)
		{
			var scrollViewer = element as ScrollViewer;

			// For a ScrollViewer, the bitmap takes the viewport size, truncated to whole pixels,
			// so 800.7 becomes 800. The content is drawn instead of the ScrollViewer itself. At 96
			// DPI, one pixel equals one device-independent unit.
			var bmp = scrollViewer != null ?
				new RenderTargetBitmap((int)scrollViewer.ViewportWidth, (int)scrollViewer.ViewportHeight, 96, 96, PixelFormats.Pbgra32) :
				new RenderTargetBitmap((int)element.RenderSize.Width, (int)element.RenderSize.Height, 96, 96, PixelFormats.Pbgra32);

			if (scrollViewer != null)
			{
				bmp.Render(scrollViewer.Content as Visual);
			}
			else
			{
				bmp.Render(element);
			}

			PngBitmapEncoder encoder = new PngBitmapEncoder();
			BitmapFrame frame = BitmapFrame.Create(bmp);
			encoder.Frames.Add(frame);

			var filePath = Path.Combine(capturePath, fileName);

			// Any exception while creating or writing the file is caught, and the path is returned
			// either way.
			try
			{
				using (FileStream outputStream = File.Create(filePath))
				{
					encoder.Save(outputStream);
					outputStream.Flush();
					outputStream.Close();
				}
			}
			catch (Exception)
			{
			}

			return filePath;
		}
	}
}
