/*
 * Negates a bool in both directions, so a binding through it shows the opposite flag and writes
 * the opposite back; non-bool values fail the cast.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BririTro.Converters
{
	public class InvertedBoolean : IValueConverter
	{		
	    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	    {
	        return !(bool)value;
	    }

	    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	    {
	        return !(bool)value;
	    }
	}
}
