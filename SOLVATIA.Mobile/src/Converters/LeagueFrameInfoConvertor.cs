using SOLVATIA.Common.Enums;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
/// <summary>
/// Picks the picture of a league's card in the league list. No league gives no picture.
/// </summary>
public class LeagueFrameInfoConvertor : IValueConverter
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
return "diamond_league_info";

case LigaType.Gold:
return "gold_league_info";

case LigaType.Silver:
return "silver_league_info";

case LigaType.Bronze:
return "bronze_league_info";

default:
return null;
}
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
