/*
 * Maps a PinVisibilityMode to an image file name, one file for a single pin and one for multiple
 * pins; any other value gives an empty string, and converting back throws NotImplementedException.
 */
using System;
using System.Globalization;
using BririTro.Models;

namespace BririTro.Converters
{
	public class PinVisibilityModeToIconNameConverter : EnumToStringConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!value.GetType().IsEnum)
				throw new InvalidOperationException("The value must be an enum");

			switch ((PinVisibilityMode)value) {
				case PinVisibilityMode.SinglePin:
					return "tabSinglePin.png";
				case PinVisibilityMode.MultiplePins:
					return "tabMultiplePins.png";
			}

			return "";
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
