using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
public class PloomImageConverter : IValueConverter
{
/// <summary>
/// Picks an icon name for a registered device's status. Every status other than NumberEntered or
/// RegisteredByConsumer gets the not-accepted icon.
/// </summary>
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (!(value is RegisteredDevice device))
{
return null;
}

switch (device.DeviceStatusCode)
{
case DeviceStatusCodeType.NumberEntered:
return "ic_dowload";

case DeviceStatusCodeType.RegisteredByConsumer:
return "ic_green_check";

default:
return "ic_not_accept";
}
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
