/*
 * Binding converter that builds a point-history entry's title: the correction flag is checked
 * before the operation type, then accruals and write-offs show the entry's name or a localized
 * fallback title.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Localization;
using SOLVATIA.Mobile.Models.Tables;
using System;
using System.Globalization;
using Xamarin.Forms;
using Point = SOLVATIA.Mobile.Models.Tables.Point;

namespace SOLVATIA.Mobile.Converters
{
public class PointNameConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (!(value is Point point))
{
return null;
}

// A null IsCorrection counts as false. A correction named "Bonus" reads as the correction title, a
// period, a space, then "Bonus".
if (point.IsCorrection.GetValueOrDefault())
{
if (string.IsNullOrEmpty(point.Name))
{
return Translation.PointCorrection;
}

return $"{Translation.PointCorrection}. {point.Name}";
}

switch (point.OperationType)
{
case OperationType.Accrual:
{
if (string.IsNullOrEmpty(point.Name))
{
return Translation.PointsReceivedTitle;
}

return point.Name;
}

case OperationType.WriteOff:
{
if (string.IsNullOrEmpty(point.Name))
{
return Translation.PointsTransferredTitle;
}

return point.Name;
}

// Entries with no recognized operation type get the not-credited title even when a name is set.
default:
return Translation.PointsNotCreditedTitle;
}
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
