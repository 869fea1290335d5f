/*
 * Binding converter that labels a DateTimeOffset in notification lists: the localized Today or
 * Yesterday title when its local calendar day matches, otherwise the local time formatted with the
 * parameter in the app's configured culture.
 */
using SOLVATIA.Mobile.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
public class NotificationsDateTimeConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (!(value is DateTimeOffset dtOffset))
{
return null;
}

// LocalDateTime converts the instant to the device's zone, so the day comparisons use the same
// zone as DateTime.Now.
DateTime dateTime = dtOffset.LocalDateTime;
DateTime todayDate = DateTime.Now.Date;
DateTime yesterdayDate = todayDate.AddDays(-1);

if (dateTime.Date == todayDate)
{
return Translation.TodayTitle;
}
else if (dateTime.Date == yesterdayDate)
{
return Translation.YesterdayTitle;
}

// With no format string, the default format of the current thread culture is used.
if (!(parameter is string format) || string.IsNullOrEmpty(format))
{
return dateTime.ToString();
}

var cultureInfo = new CultureInfo(GlobalSettings.CultureCode);
return dateTime.ToString(format, cultureInfo);
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
