/*
 * Builds a TranslateTransform whose offsets come from the hyperlink's width and a size passed as
 * the parameter. Any value that is not a HyperlinkViewModel gets a transform with zero offsets.
 */
using LannoDor.Core.ViewModels.Viewer;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace LannoDor.Converters
{
	public class HyperlinkViewModelToTranslateTransformConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var transform = new TranslateTransform();

			if (value is HyperlinkViewModel vm)
			{
				// Example with width 80 and parameter "10": wOff = 20, hOff = (int)(20 / 1.414) =
				// 14, and hwOff = 5. This gives Y = 20 − 14 − 5 = 1 and X = 20 + 14 − 5 = 29.
				var wOff = vm.Hyperlink.Width/4;
				var hOff = (int)(wOff / Math.Sqrt(2));
				// The parameter is parsed as an int and halved with integer division, so "11"
				// gives 5.
				var hwOff = int.Parse(parameter.ToString()) / 2;
				
				transform.Y = wOff - hOff - hwOff;
				transform.X = wOff + hOff - hwOff;
			}

			return transform;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
