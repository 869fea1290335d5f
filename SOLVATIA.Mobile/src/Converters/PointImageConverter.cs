/*
 * Binding converter that picks an icon name for a point-history entry from its operation type and,
 * for accruals, the sign of the amount.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Tables;
using System;
using System.Globalization;
using Xamarin.Forms;
using Point = SOLVATIA.Mobile.Models.Tables.Point;

namespace SOLVATIA.Mobile.Converters
{
public class PointImageConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (!(value is Point point))
{
return null;
}

switch (point.OperationType)
{
case OperationType.Accrual:
{
// A negative accrual gets the same minus icon as a write-off; zero and positive accruals get the
// received icon.
if (point.Amount < 0)
{
return "ic_minus";
}

return "ic_received";
}

case OperationType.WriteOff:
return "ic_minus";

// None and any other operation type get the not-accepted icon.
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
