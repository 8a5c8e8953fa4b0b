using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BririTro.Translations
{
    /// <summary>
    /// XAML markup extension that gives the resx text for a key under AppResources.Culture, as in
    /// {i18n:Translate Text=Plate} or {i18n:Translate FromDate}.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider) => AppResources.ResourceManager.GetString(Text, AppResources.Culture);
    }
}
