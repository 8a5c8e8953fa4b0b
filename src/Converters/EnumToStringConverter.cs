/*
 * Converts any enum value to its name and parses a string back into the binding's target enum
 * type, ignoring case; a non-enum value, non-string input or non-enum target throws
 * InvalidOperationException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BririTro.Converters
{
	public class EnumToStringConverter : IValueConverter
	{
		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!value.GetType().IsEnum)
				throw new InvalidOperationException("The value must be an enum");
			
			return value.ToString();
		}

		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value.GetType() != typeof(string))
				throw new InvalidOperationException("The value must be a string");
			
			if (!targetType.IsEnum)
				throw new InvalidOperationException("The target must be an enum");
			
			return Enum.Parse(targetType, (string)value, true);
		}
	}
}
