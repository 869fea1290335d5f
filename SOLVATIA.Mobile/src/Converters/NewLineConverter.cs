/*
 * Binding converter that puts two platform line breaks before a text value so it starts two lines
 * lower; null passes through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
public class NewLineConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (value != null)
{
// A non-string value becomes null here, so only the two line breaks are shown.
value = value as string;
value = $"{Environment.NewLine}{Environment.NewLine}{value}";
}

return value;
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
return null;
}
}
}
