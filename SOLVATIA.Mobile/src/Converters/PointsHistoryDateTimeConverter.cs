/*
 * Binding converter that heads point-history groups by day: today's date becomes a localized
 * heading, other dates are formatted with the parameter in the app's configured culture with a
 * capitalized first letter.
 */
using SOLVATIA.Mobile.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
public class PointsHistoryDateTimeConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
// Convert.ToDateTime returns DateTime.MinValue for null and throws for values it cannot convert.
DateTime time = System.Convert.ToDateTime(value);
time = time.Date;
var dateTime = time.ToLocalTime();

var format = parameter as string;

DateTime todayDate = DateTime.Now;

if (dateTime.Date == todayDate.Date)
{
return Translation.TodayPoints;
}

if (!string.IsNullOrEmpty(format))
{
var cultureInfo = new CultureInfo(GlobalSettings.CultureCode);
var result = dateTime.ToString(format, cultureInfo);
// Only the first character is upper-cased, using the current culture, so a month or weekday name
// that the culture writes in lower case starts with a capital.
return $"{char.ToUpper(result[0])}{result.Substring(1)}";
}

return dateTime.ToString();
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
