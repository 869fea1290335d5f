using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
/// <summary>
/// Negates a bool in both directions. Values of any other type give false.
/// </summary>
public class InverseBooleanConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
return value is bool boolValue && !boolValue;
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
return Convert(value, targetType, parameter, culture);
}
}
}
