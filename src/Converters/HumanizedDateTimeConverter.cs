/*
 * Turns a DateTime into relative text with Humanizer's Humanize, using DateTime.Now as the point
 * it is measured from; converting back throws NotImplementedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Humanizer;

namespace BririTro.Converters
{
	public class HumanizedDateTimeConverter : IValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ((DateTime)value).Humanize(true, DateTime.Now);
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException ();
		}
	}
}
