using SOLVATIA.Common.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
/// <summary>
/// Picks the background picture of the league frame on the points page. No league gives the
/// default points frame.
/// </summary>
public class LeagueFrameConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (!(value is LigaType league))
{
return null;
}

switch (league)
{
case LigaType.Diamond:
return "diamond_league_frame";

case LigaType.Gold:
return "gold_league_frame";

case LigaType.Silver:
return "silver_league_frame";

case LigaType.Bronze:
return "bronze_league_frame";

default:
return "default_point_frame";
}
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
