using System;
using System.Globalization;
using Xamarin.Forms;
namespace BririTro.Converters
{
    /// <summary>
    /// Lets an ItemSelected event feed a command with the selected item.
    /// </summary>
    public class ItemSelectedEventArgsConverter : IValueConverter
    {
        /// <summary>
        /// Convierte el <paramref name="value"/> recibido en un prop de tipo <see cref="SelectedItemChangedEventArgs"/>
        /// a un <see cref="object"/> para poder utilizarlo directamente usando <see cref="Command"/>
        /// </summary>
        /// <param name="value">Debe ser un <see cref="SelectedItemChangedEventArgs"/></param>
        /// <param name="targetType">No es necesario en esta implementación</param>
        /// <param name="parameter">No es necesario en esta implementación</param>
        /// <param name="culture">No es necesario en esta implementación</param>
        /// <returns>El <see cref="SelectedItemChangedEventArgs.SelectedItem"/></returns>
        public object Convert(object value,
                                Type targetType, object parameter,
                                CultureInfo culture)
        {
            // A null value or any other type throws ArgumentException. A null SelectedItem is
            // passed through, which happens when a selection is cleared.
            var eventArgs = value as SelectedItemChangedEventArgs;
            if (eventArgs == null)
                throw new ArgumentException("Expected SelectedItemChangedEventArgs as value", "value");

            return eventArgs.SelectedItem;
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
