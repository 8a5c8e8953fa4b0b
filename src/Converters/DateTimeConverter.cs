/*
 * Formats a DateTime with its default ToString and parses a string back with DateTime.Parse; the
 * culture argument is ignored, so current-culture rules apply.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BririTro.Converters
{
	public class DateTimeConverter : IValueConverter
	{		
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ((DateTime)value).ToString();
		}
		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DateTime.Parse (value as string);
		}
	}
}
