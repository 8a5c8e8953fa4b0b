using System;
using System.Globalization;
using Xamarin.Forms;

namespace BririTro.Converters
{
    /// <summary>
    /// Lets an ItemTapped event feed a command with the item that was tapped.
    /// </summary>
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        /// <summary>
        /// Convierte el <paramref name="value"/> recibido en un prop de tipo <see cref="ItemTappedEventArgs"/>
        /// a un <see cref="object"/> para poder utilizarlo directamente usando <see cref="Command"/>
        /// </summary>
        /// <param name="value">Debe ser un <see cref="ItemTappedEventArgs"/></param>
        /// <param name="targetType">No es necesario en esta implementación</param>
        /// <param name="parameter">No es necesario en esta implementación</param>
        /// <param name="culture">No es necesario en esta implementación</param>
        /// <returns>El <see cref="ItemTappedEventArgs.Item"/></returns>
        public object Convert(object value,
                                Type targetType, object parameter,
                                CultureInfo culture)
        {
            // A null value or any other type throws ArgumentException instead of returning null,
            // so a wrong event wiring fails loudly.
            var eventArgs = value as ItemTappedEventArgs;
            if (eventArgs == null)
                throw new ArgumentException("Expected TappedEventArgs as value", "value");

            return eventArgs.Item;
        }

        /// <summary>
        /// One-way only. Binding back throws.
        /// </summary>
        public object ConvertBack(object value,
                                    Type targetType, object parameter,
                                    CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
