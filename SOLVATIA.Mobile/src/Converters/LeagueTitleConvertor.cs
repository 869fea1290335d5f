/*
 * Maps each of the four named leagues to its translated title for one-way bindings; ConvertBack
 * throws.
 */
using SOLVATIA.Common.Enums;
using SOLVATIA.Mobile.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
/// <summary>
/// Gives the translated name of a league. No league gives an empty string.
/// </summary>
public class LeagueTitleConvertor : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
// A null value or one of another type gives null, not the empty string of the default branch.
if (!(value is LigaType league))
{
return null;
}

switch (league)
{
case LigaType.Diamond:
return Translation.DiamondLeague;

case LigaType.Gold:
return Translation.GoldLeague;

case LigaType.Silver:
return Translation.SilverLeague;

case LigaType.Bronze:
return Translation.BronzeLeague;

// Any other LigaType value gives an empty string.
default:
return string.Empty;
}
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
