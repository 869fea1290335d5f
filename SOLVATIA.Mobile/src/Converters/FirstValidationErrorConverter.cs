using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SOLVATIA.Mobile.Converters
{
/// <summary>
/// Shows the first of a field's validation errors; no errors, or a value that is not a list of
/// strings, gives an empty string.
/// </summary>
public class FirstValidationErrorConverter : IValueConverter
{
public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
{
if (!(value is IEnumerable<string> errors))
{
return string.Empty;
}

return errors.FirstOrDefault() ?? string.Empty;
}

public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
{
throw new NotSupportedException();
}
}
}
