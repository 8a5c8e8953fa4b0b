using BririTro.Controls;
using BririTro.ViewModels;
using Xamarin.Forms.Xaml;

namespace BririTro.Views
{
    public partial class LocalizableObjectInfoPage : BaseContentPage<LocalizableObjectInfoViewModel>
    {
        /// <summary>
        /// Shown as a tab inside DetailPage; InitializeComponent loads the XAML, as on MapPage.
        /// </summary>
        public LocalizableObjectInfoPage() : base(false, false)
        {
            InitializeComponent();
        }
    }
}
