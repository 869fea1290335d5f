using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
public class PloomNameConverter : IValueConverter
{
/// <summary>
/// Picks the caption for a registered device. NumberEntered shows the number-sent text and
/// RegisteredByConsumer shows the registered text.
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
return Translation.DeviceNumberSent;

case DeviceStatusCodeType.RegisteredByConsumer:
return Translation.UserHasRegisteredDeviceTitle;

default:
// Any other status gives an empty caption, not null.
return string.Empty;
}
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
