/*
 * Supplies a resource dictionary filled from its XAML markup when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BririTro.Styles
{
    public partial class DefaultTheme : ResourceDictionary
    {
        public DefaultTheme()
        {
            this.InitializeComponent();
        }

    }
}
