using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
/// <summary>
/// Shows a DateTimeOffset binding as local time. Values of any other type give null.
/// </summary>
public class LocalDateTimeConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (!(value is DateTimeOffset dtOffset))
{
return null;
}

// UtcDateTime keeps the instant (Kind Utc), so ToLocalTime shifts it by the device's zone only.
DateTime dateTime = dtOffset.UtcDateTime;

if (!(parameter is string format) || string.IsNullOrEmpty(format))
{
return dateTime.ToLocalTime().ToString();
}

// With a format, the app culture from GlobalSettings is used, not the binding culture.
var cultureInfo = new CultureInfo(GlobalSettings.CultureCode);
return dateTime.ToLocalTime().ToString(format, cultureInfo);
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
