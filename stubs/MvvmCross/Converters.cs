// Stand-in for MvvmCross (not served here): value converters.
using System.Globalization;

namespace MvvmCross.Converters;

public interface IMvxValueConverter
{
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}

/// <summary>Non-generic base; the typed converters below derive from it, so any of them fits a property of this type.</summary>
public abstract class MvxValueConverter : IMvxValueConverter
{
    public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();

    /// <summary>A value that is neither a T nor a null a T can hold gives false.</summary>
    protected static bool TryCast<T>(object value, out T result)
    {
        result = value is T typed ? typed : default;
        return value is T || (value == null && default(T) == null);
    }
}

public abstract class MvxValueConverter<TFrom, TTo> : MvxValueConverter
{
    public sealed override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        TryCast<TFrom>(value, out var from) ? Convert(from, targetType, parameter, culture) : null;

    public sealed override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
        TryCast<TTo>(value, out var to) ? ConvertBack(to, targetType, parameter, culture) : null;

    protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();

    protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture) =>
        throw new NotImplementedException();
}

public abstract class MvxValueConverter<TFrom> : MvxValueConverter<TFrom, object>
{
}
