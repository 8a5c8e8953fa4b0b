/*
 * Gives a top padding of 20 on iOS and 0 on the other platforms, with the other sides left at 0.
 */
using BririTro.Views;
using Xamarin.Forms;

namespace Xamarin.Forms
{
    public static class PageExtension
    {
        public static Thickness GetDefaultPadding(this Page page)
        {
            return new Thickness(0, Device.OnPlatform(20, 0, 0), 0, 0);
        }
    }
}
