/*
 * Maps a PinVisibilityMode to its tooltip label, "Show Selected" for a single pin and "Show All"
 * for multiple pins; any other value gives an empty string and converting back throws
 * NotImplementedException.
 */
using System;
using System.Globalization;
using BririTro.Models;

namespace BririTro.Converters
{
	public class PinVisibilityModeToTooltipTextConverter : EnumToStringConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!value.GetType().IsEnum)
				throw new InvalidOperationException("The value must be an enum");

			switch ((PinVisibilityMode)value) {
				case PinVisibilityMode.SinglePin:
					return "Show Selected";
				case PinVisibilityMode.MultiplePins:
					return "Show All";
			}

			return "";
		}

		public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
