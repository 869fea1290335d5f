/*
 * Binding converter that renders a point-history entry's amount as signed text, or null for an
 * entry with no operation and a zero amount.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Models.Tables;
using System;
using System.Globalization;
using Xamarin.Forms;
using Point = SOLVATIA.Mobile.Models.Tables.Point;

namespace SOLVATIA.Mobile.Converters
{
public class PointAmountConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (!(value is Point point))
{
return null;
}

if (point.OperationType == OperationType.None && point.Amount == 0)
{
return null;
}

// Accruals get an explicit plus only on positive amounts; zero shows as 0 and negatives keep their
// own minus.
if (point.OperationType == OperationType.Accrual)
{
if (point.Amount > 0)
{
return $"+{point.Amount}";
}
else
{
return $"{point.Amount}";
}
}

// Every other operation type, including None with a nonzero amount, is shown as a debit: 5 becomes
// -5, 0 becomes -0, and -5 stays -5.
if (point.Amount < 0)
{
return $"{point.Amount}";
}
else
{
return $"-{point.Amount}";
}
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
