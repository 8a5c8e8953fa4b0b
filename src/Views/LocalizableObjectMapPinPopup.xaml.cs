/*
 * Popup page that takes a localizable object when built and gives it to its view model as the
 * selected vehicle.
 */
using BririTro.ViewModels;
using BririTro.Models;

namespace BririTro.Views
{
    public partial class LocalizableObjectMapPinPopup : BasePopupPage<LocalizableObjectMapPinPopupViewModel>
	{
		public LocalizableObjectMapPinPopup(LocalizableObject localizableObject)
		{
            InitializeComponent();
			ViewModel.SelectedVehicle = localizableObject;
		}
	}
}
