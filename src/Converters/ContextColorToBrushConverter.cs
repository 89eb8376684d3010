/*
 * Chooses one of three brushes set on the converter instance according to a ContextColorType
 * value, one-way. Neutral is the fallback for anything unrecognized.
 */
using LannoDor.Core.ViewModels.Browse;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace LannoDor.Converters
{
    public class ContextColorToBrushConverter : IValueConverter
    {
        public Brush NeutralBrush { get; set; }
        public Brush DestructiveBrush { get; set; }
        public Brush FavoriteBrush { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The nullable cast yields null for a null value or any object that is not a
            // ContextColorType, so such inputs land in the default branch.
            var contextColorType = value as ContextColorType?;
            
            switch(contextColorType)
            {
                case ContextColorType.Neutral:
                    return NeutralBrush;
                case ContextColorType.Destructive:
                    return DestructiveBrush;
                case ContextColorType.Favorite:
                    return FavoriteBrush;
                // A null value or an enum number outside the three named members both return
                // NeutralBrush, so the converter never yields the other brushes by accident.
                default:
                    return NeutralBrush;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
