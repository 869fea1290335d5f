/*
 * Binding converter that shows a task report's total scans as the sum of its accepted and declined
 * counts; any other value yields null.
 */
using SOLVATIA.Mobile.Models.Tables;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
public class ScanCountConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (!(value is TaskReport stat))
{
return null;
}

return stat.AcceptedCount + stat.DeclinedCount;
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
