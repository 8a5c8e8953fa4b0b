/*
 * Converts a hex colour string to a Color with Color.FromHex and back with Color.ToHex; the casts
 * throw if the value has another type.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BririTro.Converters
{
	public class HexColorConverter : IValueConverter	
	{
		public HexColorConverter()
		{
		}

		public object Convert(object value, Type targetType,
							object parameter, CultureInfo culture)
		{
			return Color.FromHex((string)value);
		}

		public object ConvertBack(object value, Type targetType,
							object parameter, CultureInfo culture)
		{
			return ((Color)value).ToHex();
		}
	}
}
