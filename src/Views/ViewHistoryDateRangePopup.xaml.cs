/*
 * Popup page that builds its compiled XAML, then hands the given localizable object to its view
 * model as the selected vehicle.
 */
using BririTro.ViewModels;
using BririTro.Models;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BririTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewHistoryDateRangePopup : BasePopupPage<ViewHistoryDateRangePopupViewModel>
    {
        public ViewHistoryDateRangePopup(LocalizableObject localizableObject)
        {
            InitializeComponent();
            // A null argument is assigned as is.
            ViewModel.SelectedVehicle = localizableObject;
        }
    }
}
