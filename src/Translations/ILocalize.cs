using System.Globalization;

namespace BririTro.Translations
{
    /// <summary>
    /// Platform service that reports the device's culture and applies a culture to the app.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();

        void SetLocale(CultureInfo ci);
    }
}
