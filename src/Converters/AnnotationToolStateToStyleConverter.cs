using LannoDor.Core.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LannoDor.Converters
{
	/// <summary>
	/// Converts an AnnotationToolState enum value to one of the Style instances assigned to this converter.
	/// </summary>
	/// <remarks>
	/// Assign the Style properties from XAML; any unknown or missing state falls back to UnselectedStyle.
	/// </remarks>
	public class AnnotationToolStateToStyleConverter : IValueConverter
	{
		// Styles assigned from XAML
		public Style? UnselectedStyle { get; set; }
		public Style? SelectedStyle { get; set; }
		public Style? LockedStyle { get; set; }

		public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is AnnotationToolState state)
			{
				// Unselected, Selected and Locked each map to their own style; any other enum
				// value falls back to UnselectedStyle, so adding a new state needs a new arm here.
				return state switch
				{
					AnnotationToolState.Unselected => UnselectedStyle,
					AnnotationToolState.Selected => SelectedStyle,
					AnnotationToolState.Locked => LockedStyle,
					_ => UnselectedStyle
				};
			}

			// Null and non-AnnotationToolState values also get UnselectedStyle rather than null.
			return UnselectedStyle;
		}

		public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// One-way mapping only (ViewModel -> Style)
			throw new NotSupportedException();
		}
	}
}
