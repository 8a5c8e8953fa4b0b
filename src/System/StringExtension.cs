/*
 * Looks up the string as a resource key in the app's current resource culture; gives null when
 * there is no resource manager or no such key.
 */
using BririTro.Translations;
using System.Text;

namespace System
{
    public static class StringExtension
    {
        public static string Translate(this string key) => AppResources.ResourceManager?.GetString(key, AppResources.Culture);
    }
}
