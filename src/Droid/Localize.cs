using System.Globalization;
using System.Threading;
using BririTro.Translations;
using Xamarin.Forms;

[assembly: Dependency(typeof(BririTro.Droid.Localize))]

namespace BririTro.Droid
{
    /// <summary>
    /// Android's ILocalize: the device's culture comes from Java's default locale, e.g. "it_IT"
    /// gives it-IT.
    /// </summary>
    public class Localize : ILocalize
    {
        public CultureInfo GetCurrentCultureInfo() => new CultureInfo(Java.Util.Locale.Default.ToString().Replace("_", "-"));

        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }
    }
}
