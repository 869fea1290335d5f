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

// DateTime drops the offset and leaves Kind Unspecified, which ToLocalTime treats as UTC.
DateTime dateTime = dtOffset.DateTime;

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
