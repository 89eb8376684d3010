/*
 * Defines attached properties that button styles and templates can read: an icon template and its
 * size, a menu-arrow flag, a warning badge and its rotation, and text, text-suffix and
 * image-source strings. Each is a plain stored value with a default and no change callback, so any
 * visual effect comes from a template that binds to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace LannoDor.Behaviors
{
	public static class ButtonEx
	{
		/// <summary>
		/// Holds the DataTemplate for the button's icon; it is null by default, so GetIconTemplate
		/// returns null until one is set.
		/// </summary>
		public static readonly DependencyProperty IconTemplateProperty =
			DependencyProperty.RegisterAttached("IconTemplate",
			typeof(DataTemplate), typeof(ButtonEx), new PropertyMetadata(null));

		/// <summary>
		/// The accessors take ButtonBase, so this property can be set only on buttons, toggle
		/// buttons and other ButtonBase types.
		/// </summary>
		public static void SetIconTemplate(ButtonBase element, DataTemplate value)
		{
			element.SetValue(IconTemplateProperty, value);
		}

		public static DataTemplate? GetIconTemplate(ButtonBase element)
		{
			return (DataTemplate?)element.GetValue(IconTemplateProperty);
		}

		public static readonly DependencyProperty ShowMenuArrowIconProperty =
			DependencyProperty.RegisterAttached("ShowMenuArrowIcon", typeof(bool), typeof(ButtonEx), new PropertyMetadata(false));

		public static void SetShowMenuArrowIcon(ButtonBase element, bool value)
		{
			element.SetValue(ShowMenuArrowIconProperty, value);
		}

		/// <summary>
		/// Defaults to false.
		/// </summary>
		public static bool GetShowMenuArrowIcon(ButtonBase element)
		{
			return (bool)element.GetValue(ShowMenuArrowIconProperty);
		}

		/// <summary>
		/// Off by default, like the menu-arrow flag, and likewise limited to ButtonBase elements.
		/// </summary>
		public static readonly DependencyProperty DisplayWarningBadgeProperty =
			DependencyProperty.RegisterAttached("DisplayWarningBadge", typeof(bool), typeof(ButtonEx), new PropertyMetadata(false));

		public static void SetDisplayWarningBadge(ButtonBase element, bool value)
		{
			element.SetValue(DisplayWarningBadgeProperty, value);
		}

		public static bool GetDisplayWarningBadge(ButtonBase element)
		{
			return (bool)element.GetValue(DisplayWarningBadgeProperty);
		}

		/// <summary>
		/// Defaults to 0; unlike the badge flag, its accessors accept any DependencyObject.
		/// </summary>
		public static readonly DependencyProperty RotationOfBadgeProperty =
			DependencyProperty.RegisterAttached("RotationOfBadge", typeof(double), typeof(ButtonEx), new PropertyMetadata(0d));

		public static void SetRotationOfBadge(DependencyObject element, double value)
		{
			element.SetValue(RotationOfBadgeProperty, value);
		}

		public static double GetRotationOfBadge(DependencyObject element)
		{
			return (double)element.GetValue(RotationOfBadgeProperty);
		}

		/// <summary>
		/// Defaults to null, and null is accepted on set.
		/// </summary>
		public static readonly DependencyProperty TextSuffixProperty =
			DependencyProperty.RegisterAttached("TextSuffix", typeof(string), typeof(ButtonEx), new PropertyMetadata(null));

		public static void SetTextSuffix(DependencyObject element, string? value)
		{
			element.SetValue(TextSuffixProperty, value);
		}

		public static string? GetTextSuffix(DependencyObject element)
		{
			return (string?)element.GetValue(TextSuffixProperty);
		}

		/// <summary>
		/// ImageSource and Text default to an empty string rather than null, unlike TextSuffix.
		/// </summary>
		public static readonly DependencyProperty ImageSourceProperty =
			DependencyProperty.RegisterAttached("ImageSource", typeof(string), typeof(ButtonEx), new FrameworkPropertyMetadata(string.Empty));

		public static void SetImageSource(DependencyObject dp, string value)
		{
			dp.SetValue(ImageSourceProperty, value);
		}

		public static string? GetImageSource(DependencyObject dp)
		{
			return (string)dp.GetValue(ImageSourceProperty);
		}

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.RegisterAttached("Text", typeof(string), typeof(ButtonEx), new FrameworkPropertyMetadata(string.Empty));

		public static void SetText(DependencyObject dp, string value)
		{
			dp.SetValue(TextProperty, value);
		}

		public static string? GetText(DependencyObject dp)
		{
			return (string)dp.GetValue(TextProperty);
		}

		/// <summary>
		/// Both icon sizes default to NaN, which WPF reads as automatic sizing when bound to Width
		/// or Height, so an unset size lets the icon size itself.
		/// </summary>
		public static readonly DependencyProperty IconHeightProperty =
			DependencyProperty.RegisterAttached("IconHeight", typeof(double), typeof(ButtonEx), new FrameworkPropertyMetadata(double.NaN));

		public static void SetIconHeight(DependencyObject element, double value)
		{
			element.SetValue(IconHeightProperty, value);
		}

		public static double GetIconHeight(DependencyObject element)
		{
			return (double)element.GetValue(IconHeightProperty);
		}

		public static readonly DependencyProperty IconWidthProperty =
			DependencyProperty.RegisterAttached("IconWidth", typeof(double), typeof(ButtonEx), new FrameworkPropertyMetadata(double.NaN));

		public static void SetIconWidth(DependencyObject element, double value)
		{
			element.SetValue(IconWidthProperty, value);
		}

		public static double GetIconWidth(DependencyObject element)
		{
			return (double)element.GetValue(IconWidthProperty);
		}
	}
}
